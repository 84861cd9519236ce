// The screens that SceneController moves between.
public enum Scene
{
    menu,
    game,
    pause,
    pauseSettings,
    settings,
    tutorial,
    result,
    shop,
    instructions,
    about,
    achievements,
    quit,
    restart,
    dallefenLogo
}
