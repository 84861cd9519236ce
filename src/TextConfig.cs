/*
 * Defines a ScriptableObject of interface strings: six single strings under language names, plus
 * one string array per label, message, tutorial step and achievement text. TextArea and Header
 * only change how the entries are shown and edited in the Inspector.
 */
using UnityEngine;

public class TextConfig : ScriptableObject
{
	public string EN, DE, ES, FR, IT, PT;

	public string[] bestScoreLabel, scoreLabel, newBest, settings, language, music, sounds, instructions;
	[TextArea]
	public string[] instructionsText;
	public string[] about, reward, tutorial, shop, shopBG, shopGrid, shopBlocks, shopBuy, shopUse, shopInUse, msg1, msg2,
		msg3, msg4, msg5, achievement, achievements, pause, resume, restart, backToMenu, quit, quitText, 
		tutorialQuestion, tutorialQuestionText, noMoreMoves;
	[Header("Tutorial texts")]
	public string[] tutorial1;
	[TextArea]
	public string[] tutorial2;
	[TextArea]
	public string[] tutorial3;
	public string[] tutorial4, tutorialGameSave;

	[Header("Achievement texts")]
	public string[] achvGet;
	public string[] achvPlay, achvUseUndo, achvErase, achvScore, achvGames, achvTimes,
		achvRows, achvColumns, achvDoubles, achvTriples, achvQuadruples, achvClaimReward;
}
