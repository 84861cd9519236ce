/*
 * Runs a block-placement puzzle on a square grid. Three shapes wait in pool slots. The player
 * drags one with a LeanTouch finger. On release, the shape either snaps into free cells or slides
 * back to its slot. Full rows and columns are then cleared with a chained destruction effect and
 * scored. IsGameOver then checks whether any waiting shape still fits anywhere, builds a
 * single-placement hint, saves progress to PlayerPrefs and advances the tutorial. Update drives
 * the per-frame state machines. The busy flags placingBlock, lerpBlockBack and explosionInProgress
 * lock input while they are set. Start must run before StartGame or ClearGame, because the working
 * lists are created there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
using Lean.Touch;

public class Game : MonoBehaviour
{
    #region VARIABLES
    //Main variables
    public SceneController sceneController;
    public LanguageController languageController;
    public AchievementsScene achievementScript;
    /// <summary>
    /// spawnedShapes is indexed by pool slot, parallel to poolPositions, and a null entry means the
    /// slot is empty. SpawnBlocks refills the slots only when slots 0, 1 and 2 are all empty.
    /// blockPrefabs is searched by shape type when a specific shape must be rebuilt.
    /// </summary>
    public GameObject[] blockPrefabs, spawnedShapes;
    public Transform[] poolPositions;
    public GameObject blockPrefab, hintPrefab;
    [Space]
    public Column[] gameGridcol = new Column[10];
    /// <summary>
    /// Bounds every grid loop and sizes the saved grid arrays (areaSize * areaSize). StartGame has
    /// layout offsets only for the values 10 and 8.
    /// </summary>
    int areaSize = 10;                          // Grid size of 10x10
    /// <summary>
    /// -1 means nothing is held. DeselectBlockFromPool acts only when the released slot equals this
    /// value.
    /// </summary>
    int selectedPosition = -1;                  // 0, 1 or 2 positions for blocks under the grid

    [Header("Block sprites")]
    public BlockSprites[] blockSprites = new BlockSprites[9];

    [Header("Message")]
    public GameObject message;
    public TextMeshPro msgText, msgScore;
    /// <summary>
    /// Grows at 2 per second while the message is visible. Values 0 to 2 show it at full alpha and
    /// values 2 to 3 fade it out, so the message holds for 1 second and fades over half a second.
    /// </summary>
    float msgTimer;

    [Header("Score")]
    public TextMeshPro scoreText, bestScoreText;
    public int score;
    /// <summary>
    /// oldBestScore is read once in StartGame, before any points can overwrite the stored record.
    /// It is handed to the result screen and restored at tutorial step 4.
    /// </summary>
    int bestScore, oldBestScore;

    [Header("Undo")]
    public Button undoButton;
    public ParticleSystem undoButtonPS;
    public Transform undoPool;
    public TextMeshProUGUI undoStacksText;
    /// <summary>
    /// Holds the blocks cleared by the latest DeleteRowsCols, parented to undoPool. Update polls
    /// them to learn when the explosion ends, Undo brings them back, and SaveProgress stores their
    /// cells.
    /// </summary>
    List<GameObject> undoRemovedBlocks;
    [Space]
    public Transform placedBlocksPool;          // Placed blocks in the grid parented to this transform
    public Transform spawnedShapesPool;         // Spawned shapes under matching grid parented to this transform
    public Transform hintPool;
    /// <summary>
    /// Holds only the cells of the most recent placement. The destruction chain is seeded from
    /// cleared cells that are also in this list.
    /// </summary>
    List<GameObject> placedBlocks;
    GameObject undoBlock;
    /// <summary>
    /// undoPosition is the pool slot the last placed shape came from, and -1 when there is nothing
    /// to undo. undoScore and undoBestScore are snapshots taken in DeleteRowsCols before that
    /// move's points are added.
    /// </summary>
    int undoPosition, undoScore, undoBestScore;
    /// <summary>
    /// Counts placements up to a cap of 10. Undo needs exactly 10 and subtracts 10, and the counter
    /// text shows 10 - undoStacks, so it counts down from 10 to 0.
    /// </summary>
    public int undoStacks;

    [Header("Tutorial")]
    public TutorialText tutorialMsg;
    public GameObject tutorialHand;
    public SpriteRenderer tutorialSpawnPool;
    /// <summary>
    /// 0 is a normal game. Steps 1 to 3 are scripted placements that each accept one slot and only
    /// the origin (4,4). Step 4 runs a timed sequence. Steps 5 to 13 each advance once per
    /// IsGameOver call. Step 12 blocks shape selection.
    /// </summary>
    int tutorialStep;
    /// <summary>
    /// One timer shared by the hand animation and the step 4 timeline. Each step that uses it
    /// resets it to 0.
    /// </summary>
    float tutorialHandMove;

    // Other variables
    bool isGameOver, explosionInProgress;                       // Set in SetGame()
    /// <summary>
    /// Non-null only while a drag is live. It is set to null as soon as a drop is accepted or
    /// rejected, which stops DragBlock from moving the shape during the lerps.
    /// </summary>
    LeanFinger blockFinger;                                     // Need to set blockFinger.Set(false, -1) when start dragging block
    /// <summary>
    /// hoverBlock is a translucent copy of the dragged shape that shows where it would land. It is
    /// parked at (-20, -20) whenever the snapped position does not fit.
    /// </summary>
    GameObject currentSelectedBlock, hoverBlock;                 // Placing blocks tutorial
    List<GameObject> hoverList;
    /// <summary>
    /// hintList holds the grid cells of the first fitting placement IsGameOver finds. Markers are
    /// created in hintListObjects only when exactly one placement fits in the whole board, or by
    /// the tutorial steps.
    /// </summary>
    List<Vector3> hintList;
    List<GameObject> hintListObjects;
    /// <summary>
    /// Alpha of the hint markers, kept between 0.4 and 1.0 by Update.
    /// </summary>
    float hintPingPong = 1f;
    Color hintColor;

    /// <summary>
    /// Return-to-slot animation state: the target slot, progress from 0 to 1 at 5 per second, the
    /// world start position, and the starting cell scale (0.8 after a drag, 0.965 after an undo).
    /// </summary>
    bool lerpBlockBack;
    int lerpBlockPosition;
    float lerpBlockTime;
    Vector3 lerpBlockVector, lerpBlockScale;

    /// <summary>
    /// Snap-into-grid animation state. placingBlockTime runs from 0 to 1 at 8 per second, so a drop
    /// takes about an eighth of a second. The end position is the rounded cell.
    /// </summary>
    bool placingBlock;
    float placingBlockTime;
    Vector3 placingBlockStartPos, placingBlockEndPos;

    /// <summary>
    /// Lets the two "new blocks" sounds of tutorial step 4 be scheduled only once, even though the
    /// timeline code runs every frame.
    /// </summary>
    bool tutorialSound;

    // Save and Load blocks
    int[] savedBlocks, savedShape1, savedShape2, savedShape3, savedBlocksUndo, savedShapeUndo, savedShapeUndoPosition;
    #endregion

    // Update is called once per frame
    void Update()
    {
        // While paused, nothing below runs, so drags, lerps, message fades, explosion polling and
        // the tutorial timeline all freeze.
        if (sceneController.GetScene() == Scene.pause || sceneController.GetScene() == Scene.pauseSettings)
            return;

        // Block dragging
        if (currentSelectedBlock && blockFinger != null)
            DragBlock(blockFinger);

        // Hint blink
        if (hintListObjects.Count > 0)
        {
            // Time.time / 3 ping-pongs over a range of 0.6, so alpha swings between 0.4 and 1.0.
            // Each direction takes 1.8 seconds, giving a 3.6 second blink cycle.
            hintPingPong = (Mathf.PingPong(Time.time / 3, 0.6f) + 0.4f);

            hintColor.a = hintPingPong;
            for (int i = 0; i < hintListObjects.Count; i++)
            {
                // Every hint marker shares the same colour, so all of them blink in step.
                hintListObjects[i].GetComponent<SpriteRenderer>().color = hintColor;
            }
        }

        // Explosion -> is finished?
        if (explosionInProgress)
        {
            // The explosion counts as finished once none of the cleared blocks is still active in
            // the hierarchy. Until then input stays locked.
            bool blocksStoped = true;
            for (int i = 0; i < undoRemovedBlocks.Count; i++)
            {
                if (undoRemovedBlocks[i].activeInHierarchy)
                {
                    blocksStoped = false;
                    break;
                }
            }

            if (blocksStoped)
            {
                explosionInProgress = false;
                // PlaceBlockLerp skips the game-over check while an explosion runs, so the check
                // is made here, against the board after clearing.
                if (IsGameOver())
                {
                    isGameOver = true;
                    GreyOutBlocks();
                }
            }
        }

        // Tutorial update
        TutorialUpdate();

        // Place block lerp
        PlaceBlockLerp();

        // Lerp blocks back to pool
        LerpBlockInPool();

        // Message fade (Perfect, Excellent, +300, ...)
        FadeMessage();
    }

    void Start()
    {
        // The guard keeps the lists from being recreated if Start runs again. StartGame, ClearGame
        // and Update all dereference these lists, so Start has to run before any of them.
        if (!inited)
        {
            // Block exploding
            undoRemovedBlocks = new List<GameObject>();

            // All placed blocks by hand
            placedBlocks = new List<GameObject>();

            // Placing block highlight
            hoverList = new List<GameObject>();

            // Hint
            hintList = new List<Vector3>();
            hintListObjects = new List<GameObject>();
            // Light blue. Its alpha is overwritten every frame by the hint blink.
            hintColor = new Color(0f, 0.5f, 1f, 1f);

            inited = true;
        }
    }

    // Start game from main scene
    public void StartGame(bool tutorial)
    {
        // Game position
        if (areaSize == 10)
        {
            // Moves the grid origin so that grid cell (x, y) sits at local offset (x, y) from
            // here. The centre of a 10 by 10 board, 4.5, is used for the score message. The
            // tutorial text goes 3 units above it.
            transform.localPosition = new Vector3(-4.5f, -2.5f, 0f);

            message.transform.localPosition = new Vector3(4.5f, 4.5f, 0f);
            tutorialMsg.transform.localPosition = new Vector3(4.5f, 7.5f, 0f);
        }
        else if (areaSize == 8)
        {
            // The same layout for an 8 by 8 board, centred on 3.5.
            transform.localPosition = new Vector3(-3.5f, -1.5f, 0f);

            message.transform.localPosition = new Vector3(3.5f, 3.5f, 0f);
            tutorialMsg.transform.localPosition = new Vector3(3.5f, 6.5f, 0f);
        }

         // Tutorial message
        tutorialMsg.gameObject.SetActive(false);

        // Tutorial hand inactive
        tutorialHand.SetActive(false);

        // Messages inactive
        message.SetActive(false);
        // Also reset here so that a message left over from a previous game starts its fade timing
        // from zero.
        msgTimer = 0f;

        // Undo
        undoStacks = 0;
        // With undoStacks at 0 this shows 10: placements still needed before undo unlocks.
        undoStacksText.text = string.Empty + (10 - undoStacks);
        undoButton.interactable = false;
        undoStacksText.gameObject.SetActive(true);

        // Lerp block
        lerpBlockBack = false;

        // Place block lerp
        placingBlock = false;
        lerpBlockTime = 0f;

        // Score
        score = 0;
        // Captured before SetScore, which may overwrite "bestScore" once points arrive. This keeps
        // the record as it stood when the game began.
        oldBestScore = PlayerPrefs.GetInt("bestScore");
        SetScore();

        // A tutorial always starts from the scripted layout of step 1, even if a saved game
        // exists.
        if (tutorial)
        {
            // Steps of tutorial
            tutorialStep = 1;
            TutorialStep();
        }
        else
        {
            // Steps of tutorial
            tutorialStep = 0;

            // Load game or start new one
            if (PlayerPrefs.GetInt("gameSaved") == 1)
            {
                // A loaded board may already have no room for its shapes. The check also greys out
                // shapes that fit nowhere and re-saves the game.
                LoadProgress();

                if (IsGameOver())
                {
                    isGameOver = true;
                    GreyOutBlocks();
                }
            }
            else
                SpawnBlocks();
        }
    }

    // Reset in game (push button)
    public void ResetGame()
    {
        // Cleared before restarting so that StartGame does not reload the game being abandoned.
        PlayerPrefs.SetInt("gameSaved", 0);

        // ClearGame leaves tutorialStep untouched, so the test below still sees the step the
        // player was on. A reset during the tutorial restarts the tutorial.
        ClearGame();

        // Start tutorial again
        if (tutorialStep > 0)
            StartGame(true);
        // Start new game
        else
            StartGame(false);
    }

    // Clear game on back to main menu
    public void ClearGame()
    {
        // Stop explosion coroutine
        StopAllCoroutines();

        // Tutorial message
        tutorialMsg.gameObject.SetActive(false);

        // Tutorial hand inactive
        tutorialHand.SetActive(false);

        // Messages inactive
        message.SetActive(false);
        // Set back so the next message starts its fade timing from zero.
        msgTimer = 0f;

        // Placing block highlight
        currentSelectedBlock = null;
        blockFinger = null;
        // The ghost is destroyed and its reference dropped, so Hover builds a fresh one for the
        // next drag.
        Destroy(hoverBlock);
        hoverBlock = null;

        // Undo
        Destroy(undoBlock);
        undoBlock = null;
        // -1 marks that there is nothing to undo.
        undoPosition = -1;

        // Selected position
        selectedPosition = -1;

        // Game over
        isGameOver = false;
        // Both flags lock input, so clearing them is what re-enables selection for the next game.
        explosionInProgress = false;

        // Lerp block
        lerpBlockBack = false;

        // Place block lerp
        placingBlock = false;
        // Clearing both animation flags and the shared timer keeps a half-finished lerp from
        // resuming in the next game.
        lerpBlockTime = 0;

        // Explosion
        undoRemovedBlocks.Clear();

        // Placed blocks
        placedBlocks.Clear();

        // Placing block highlight
        hoverList.Clear();

        // Hint
        hintList.Clear();
        // Only the references are cleared here; the marker objects themselves go with the hintPool
        // children below.
        hintListObjects.Clear();

        // Shapes at pool positions
        for (int i = 0; i < spawnedShapes.Length; i++)
        {
            // Each slot's shape is destroyed and the slot set to null, so SpawnBlocks sees all
            // slots empty in the next game.
            Destroy(spawnedShapes[i]);

            // Clear spawned shapes
            spawnedShapes[i] = null;
        }

        // Column list
        for (int i = 0; i < gameGridcol.Length; i++)
        {
            // Block list on column
            for (int j = 0; j < gameGridcol[i].row.Length; j++)
            {
                // Set block position to null
                gameGridcol[i].row[j] = null;
            }
        }

        // Destroy undo blocks
        foreach (Transform child in undoPool)
        {
            // Destroy takes effect at the end of the frame, so the child enumeration is not
            // disturbed while each pool is emptied.
            Destroy(child.gameObject);
        }

        // Destroy placed blocks
        foreach (Transform child in placedBlocksPool)
        {
            Destroy(child.gameObject);
        }

        // Destroy spawned shapes
        foreach (Transform child in spawnedShapesPool)
        {
            Destroy(child.gameObject);
        }

        // Destroy hints
        foreach (Transform child in hintPool)
        {
            Destroy(child.gameObject);
        }

        // Undo
        undoStacks = 0;
        // The undo counter text returns to 10 along with undoStacks.
        undoStacksText.text = string.Empty + (10 - undoStacks);

        // Score
        score = 0;
        // Refreshes both the score label and the best-score label for the emptied board.
        SetScore();
    }

    // Set player score
    public void SetScore()
    {
        // Shows the current score before the record check below.
        scoreText.text = string.Empty + score;

        // If player score is bigger than my best score
        if (score > PlayerPrefs.GetInt("bestScore"))
        {
            // Not tutorial
            if (tutorialStep == 0 || tutorialStep > 3)
            {
                // Rewrite old best score with new record
                PlayerPrefs.SetInt("bestScore", score);
                // Read back from PlayerPrefs so the label always matches what is stored.
                bestScore = PlayerPrefs.GetInt("bestScore");
            }
            // Tutorial game
            else
                bestScore = PlayerPrefs.GetInt("bestScore");
        }
        // If not bigger than my record
        else
        {
            bestScore = PlayerPrefs.GetInt("bestScore");
        }

        // Shows the best score resolved above.
        bestScoreText.text = string.Empty + bestScore;
    }

    // Select block from pool position
    public void SelectBlockFromPool(int poolPosition)
    {
        // Selection is refused while any animation, explosion, game over, pause or tutorial step
        // 12 is in progress, so only one shape is ever in motion.
        if (isGameOver || explosionInProgress || lerpBlockBack || placingBlock || tutorialStep == 12 || sceneController.GetScene() == Scene.pause || sceneController.GetScene() == Scene.pauseSettings)
            return;

        // Tutorial
        if (tutorialStep > 0)
        {
            // The first three tutorial steps force the slot order 0, 2, 1, matching the hand that
            // points at each slot.
            if (tutorialStep == 1 && poolPosition != 0)
                return;
            else if (tutorialStep == 2 && poolPosition != 2)
                return;
            else if (tutorialStep == 3 && poolPosition != 1)
                return;

            // The pointing hand is hidden once the player touches the correct slot.
            tutorialHand.SetActive(false);
        }

        // If spawned shape not null
        // If there is no block selected
        // If touch is not existed
        if (spawnedShapes[poolPosition] && !currentSelectedBlock && blockFinger == null)
        {
            // Sound
            MusicController.musicController.PlaySounds(12);   // block in hand

            // Remembered so that only a release on the same slot drops this shape.
            selectedPosition = poolPosition;

            // Listen to finger down on selected block
            blockFinger = LeanTouch.GetFingers(false, 0, poolPositions[poolPosition].GetComponent<LeanSelectable>())[0];

            // The shape returns to full grid size, keeping the sign of mirroredScale. Its cells
            // shrink to 0.8, so the dragged shape shows gaps between its cells.
            spawnedShapes[poolPosition].transform.localScale = new Vector3(spawnedShapes[poolPosition].GetComponent<Blocks>().mirroredScale, 1, 1);
            for (int i = 0; i < spawnedShapes[poolPosition].GetComponent<Blocks>().blocks.Length; i++)
            {
                spawnedShapes[poolPosition].GetComponent<Blocks>().blocks[i].transform.localScale = new Vector3(0.8f * spawnedShapes[poolPosition].GetComponent<Blocks>().mirroredScale, 0.8f, 1);
            }

            // From here on, Update calls DragBlock every frame until the drop.
            currentSelectedBlock = spawnedShapes[poolPosition];

            // z = -1 keeps the held shape in front of the board and the other shapes.
            currentSelectedBlock.transform.localPosition = new Vector3(currentSelectedBlock.transform.localPosition.x, currentSelectedBlock.transform.localPosition.y, -1);
        }
    }

    // Deselect on pause
    public void DeselectOnPause()
    {
        // Sends a held shape home the same way a rejected drop does, starting from wherever it was
        // dragged.
        if (IsBlockSelected() && !lerpBlockBack && !placingBlock)
        {
            lerpBlockBack = true;
            lerpBlockPosition = selectedPosition;
            // The start point is the shape's current world position, so the slide begins where the
            // finger left it.
            lerpBlockVector = spawnedShapes[selectedPosition].transform.position;
            // Cell scale starts at the drag size of 0.8, so the return lerp grows the cells back
            // to 0.965.
            lerpBlockScale = new Vector3(0.8f * spawnedShapes[lerpBlockPosition].GetComponent<Blocks>().mirroredScale, 0.8f, 1);

            // Dropping the finger stops DragBlock, so only the return lerp moves the shape.
            blockFinger = null;

            for (int i = 0; i < hoverList.Count; i++)
            {
                // Board cells lit as "would be cleared" get their own sprite back.
                hoverList[i].GetComponent<Block>().SetDefaultSprite();
            }

            hoverList.Clear();
            Destroy(hoverBlock);
            hoverBlock = null;
            // Resetting the slot means a release on this slot later is ignored.
            selectedPosition = -1;
        }
    }

    // When block placed in the grid -> deselect block
    public void DeselectBlockFromPool(int poolPosition)
    {
        // Releases that arrive during an animation, explosion or game over are ignored, so the
        // shape stays where it is.
        if (isGameOver || explosionInProgress || lerpBlockBack || placingBlock)
            return;

        // If selected spawned shape position not null and equals to dispected pool position
        if (currentSelectedBlock && selectedPosition == poolPosition)
        {
            // Check if selected block has place on board to place
            bool hasPlace = CheckPosition(currentSelectedBlock);
            // Accepted drops start the snap animation. The slot is emptied at once, so the shape
            // no longer counts as waiting for SpawnBlocks or IsGameOver.
            if (hasPlace)
            {
                // The finger is dropped so DragBlock stops moving the shape during the snap.
                blockFinger = null;

                // Place block lerp
                placingBlockTime = 0f;
                placingBlock = true;

                // Undo position
                undoPosition = poolPosition;

                // Remove block
                spawnedShapes[poolPosition] = null;

                // The snap animation starts from the shape's current position.
                placingBlockStartPos = currentSelectedBlock.transform.localPosition;
                // Rounding local x and y gives the same position that CheckPosition just approved.
                // For example, a release at (3.4, 6.6) snaps to (3, 7).
                placingBlockEndPos = new Vector3(Mathf.RoundToInt(currentSelectedBlock.transform.localPosition.x), Mathf.RoundToInt(currentSelectedBlock.transform.localPosition.y), currentSelectedBlock.transform.localPosition.z);
            }
            else
            {
                // Lerp block back to pool
                lerpBlockBack = true;
                lerpBlockPosition = poolPosition;
                // The slide starts from the shape's current world position.
                lerpBlockVector = spawnedShapes[poolPosition].transform.position;
                // Cell scale starts at the drag size of 0.8 and grows back to 0.965 during the
                // slide.
                lerpBlockScale = new Vector3(0.8f * spawnedShapes[lerpBlockPosition].GetComponent<Blocks>().mirroredScale, 0.8f, 1);

                // The finger is dropped so DragBlock stops moving the shape.
                blockFinger = null;

                for (int i = 0; i < hoverList.Count; i++)
                {
                    // Board cells lit as "would be cleared" get their own sprite back.
                    hoverList[i].GetComponent<Block>().SetDefaultSprite();
                }

                hoverList.Clear();
                Destroy(hoverBlock);
                hoverBlock = null;
                // Resetting the slot means a repeated release on it is ignored.
                selectedPosition = -1;
            }
        }
    }

    // Place block lerp
    void PlaceBlockLerp()
    {
        // Nothing happens unless a drop has been accepted.
        if (!placingBlock)
            return;

        // The clamp makes the last frame land exactly on 1, which the equality test below depends
        // on to run the finishing branch.
        if (placingBlockTime > 1)
            placingBlockTime = 1;

        // Moves the shape in a straight line from the release point to the snapped cell.
        Vector3 position = Vector3.Lerp(placingBlockStartPos, placingBlockEndPos, placingBlockTime);
        // Cells grow from the drag size of 0.8 to the board size of 0.965 while the shape slides.
        // Both ends keep the mirror sign.
        Vector3 scale = Vector3.Lerp(new Vector3(0.8f * currentSelectedBlock.GetComponent<Blocks>().mirroredScale, 0.8f, 1), new Vector3(0.965f * currentSelectedBlock.GetComponent<Blocks>().mirroredScale, 0.965f, 1), placingBlockTime);

        // The shape moves to the interpolated position for this frame.
        currentSelectedBlock.transform.localPosition = position;
        for (int i = 0; i < currentSelectedBlock.GetComponent<Blocks>().blocks.Length; i++)
        {
            // Every cell takes the interpolated scale for this frame.
            currentSelectedBlock.GetComponent<Blocks>().blocks[i].transform.localScale = scale;
        }

        if (placingBlockTime == 1)
        {
            // Plays once, on the frame the snap completes.
            MusicController.musicController.PlaySounds(1);   // block place in board

            // Clearing the flag re-enables input once this branch finishes.
            placingBlock = false;

            // Snaps exactly onto the cell, so the per-cell grid coordinates computed below round
            // cleanly.
            currentSelectedBlock.transform.localPosition = new Vector3(Mathf.RoundToInt(currentSelectedBlock.transform.localPosition.x), Mathf.RoundToInt(currentSelectedBlock.transform.localPosition.y), currentSelectedBlock.transform.localPosition.z);
            for (int i = 0; i < currentSelectedBlock.GetComponent<Blocks>().blocks.Length; i++)
            {
                // Sets the final board size of 0.965 for every cell.
                currentSelectedBlock.GetComponent<Blocks>().blocks[i].transform.localScale = new Vector3(0.965f, 0.965f, 1);
            }

            // Save undo block sprite and remove block
            Destroy(undoBlock);
            // A disabled copy of the shape, left at its placed position and carrying its sprite.
            // Undo reactivates it and slides it back to the slot, and SaveProgress stores its
            // pose.
            undoBlock = Instantiate(currentSelectedBlock, spawnedShapesPool);
            undoBlock.transform.localPosition = currentSelectedBlock.transform.localPosition;
            undoBlock.GetComponent<Blocks>().SetSprite(currentSelectedBlock.GetComponent<Blocks>().GetActualSprite());
            undoBlock.SetActive(false);

            // Clear old placed blocks list
            placedBlocks.Clear();

            // Place blocks in game area
            for (int i = 0; i < currentSelectedBlock.GetComponent<Blocks>().blocks.Length; i++)
            {
                // The cell's world position minus the grid origin gives its column. For example,
                // with the origin at -4.5, a cell at world x -1.5 lands in column 3.
                int columnPosX = Mathf.RoundToInt(currentSelectedBlock.GetComponent<Blocks>().blocks[i].transform.position.x - transform.localPosition.x);  // 0, 1, 2, 3, 4, 5, 6, 7, 8 or 9
                // The same subtraction on y gives the cell's row.
                int rowPosY = Mathf.RoundToInt(currentSelectedBlock.GetComponent<Blocks>().blocks[i].transform.position.y - transform.localPosition.y);     // 0, 1, 2, 3, 4, 5, 6, 7, 8 or 9
                // Each cell is moved to placedBlocksPool before the shape is destroyed, so the
                // cells stay on the board as independent blocks.
                currentSelectedBlock.GetComponent<Blocks>().blocks[i].parent = placedBlocksPool;
                currentSelectedBlock.GetComponent<Blocks>().blocks[i].transform.localScale = new Vector3(0.965f, 0.965f, 1);
                // Local position in placedBlocksPool equals the grid cell, which BlockDestruction
                // and GreyOutBlocks read back later.
                currentSelectedBlock.GetComponent<Blocks>().blocks[i].localPosition = new Vector3(columnPosX, rowPosY, -0.5f);
                // Registers the block as the occupant of its grid cell.
                gameGridcol[columnPosX].row[rowPosY] = currentSelectedBlock.GetComponent<Blocks>().blocks[i];

                // Add block to placed blocks
                placedBlocks.Add(gameGridcol[columnPosX].row[rowPosY].gameObject);
            }

            // Destroy block
            Destroy(currentSelectedBlock);
            // Clearing the selection lets the next shape be picked once the busy flags allow it.
            currentSelectedBlock = null;

            // Clear placing block highlight
            hoverList.Clear();
            // The ghost is destroyed and its reference dropped, so the next drag builds a new one.
            Destroy(hoverBlock);
            hoverBlock = null;

            // Destroy hints
            foreach (Transform child in hintPool)
            {
                // Hints described the board before this placement, so they are removed. IsGameOver
                // rebuilds them.
                Destroy(child.gameObject);
            }

            // The hint lists are emptied to match the destroyed markers.
            hintList.Clear();
            hintListObjects.Clear();

            // DestroyRows or Cols
            DeleteRowsCols();

            // Spawn blocks if not tutorial
            if (tutorialStep == 0)
                SpawnBlocks();

            // Undo enable
            if (undoStacks < 10)
            {
                // One more placement counts toward unlocking undo.
                undoStacks++;

                // Exactly on reaching the cap, the unlock effect starts.
                if (undoStacks >= 10)
                {
                    undoButtonPS.Play();
                    StartCoroutine(UndoActivate());
                }

                // Shows how many placements are still needed before undo unlocks.
                undoStacksText.text = string.Empty + (10 - undoStacks);
            }

            // Game over
            if (!explosionInProgress && IsGameOver())
            {
                // The board is frozen and the game-over grey-out begins.
                isGameOver = true;
                GreyOutBlocks();
            }
        }
        else
            placingBlockTime += Time.deltaTime * 8;
    }

    // Undo button active
    private IEnumerator UndoActivate()
    {
        // The button stays locked until the particle effect has stopped emitting.
        yield return new WaitWhile(()=> undoButtonPS.isEmitting == true);

        // The unlock sound plays once the button becomes usable.
        MusicController.musicController.PlaySounds(8);   // undo button active

        // The countdown text is hidden, and the undo button becomes clickable.
        undoStacksText.gameObject.SetActive(false);
        undoButton.interactable = true;
    }

    // Lerp block in pool
    public void LerpBlockInPool()
    {
        // Runs only while a return to a slot is active.
        if (lerpBlockBack)
        {
            // Time advances before sampling, so the shape moves on the first frame. The clamp
            // makes the next frame take the finishing branch.
            if (lerpBlockTime < 1)
            {
                // At 5 per second the return takes about 0.2 seconds.
                lerpBlockTime += Time.deltaTime * 5;
                // The clamp lets the finishing branch, which tests for exactly 1, run on a later
                // frame.
                if (lerpBlockTime > 1)
                    lerpBlockTime = 1;

                // The shape shrinks from full size to the pool's half size, keeping the mirror
                // sign.
                Vector3 scale = Vector3.Lerp(new Vector3(spawnedShapes[lerpBlockPosition].GetComponent<Blocks>().mirroredScale, 1, 1), new Vector3(0.5f * spawnedShapes[lerpBlockPosition].GetComponent<Blocks>().mirroredScale, 0.5f, 1), lerpBlockTime);
                // The target puts the shape's pivot, not its origin, on the slot point. It is
                // recomputed each frame because shrinking the shape moves the pivot.
                Vector3 position = Vector3.Lerp(lerpBlockVector, poolPositions[lerpBlockPosition].position + spawnedShapes[lerpBlockPosition].transform.position - spawnedShapes[lerpBlockPosition].GetComponent<Blocks>().pivot.position, lerpBlockTime);
                // Cells move from their starting scale to the board size of 0.965.
                Vector3 blocksScale = Vector3.Lerp(lerpBlockScale, new Vector3(0.965f * spawnedShapes[lerpBlockPosition].GetComponent<Blocks>().mirroredScale, 0.965f, 1), lerpBlockTime);

                // The interpolated scale and position for this frame are applied to the shape.
                spawnedShapes[lerpBlockPosition].transform.localScale = scale;
                spawnedShapes[lerpBlockPosition].transform.position = position;
                for (int i = 0; i < spawnedShapes[lerpBlockPosition].GetComponent<Blocks>().blocks.Length; i++)
                {
                    // Every cell takes the interpolated scale for this frame.
                    spawnedShapes[lerpBlockPosition].GetComponent<Blocks>().blocks[i].transform.localScale = blocksScale;
                }
            }
            else if (lerpBlockTime == 1)
            {
                // A higher-pitched place sound marks the shape arriving back in its slot.
                MusicController.musicController.PlayPitchingSounds(1, 1.5f);   // block place in board

                // The shape ends at exactly the pool's half size.
                spawnedShapes[lerpBlockPosition].transform.localScale = new Vector3(0.5f * spawnedShapes[lerpBlockPosition].GetComponent<Blocks>().mirroredScale, 0.5f, 1);
                // Puts the pivot exactly on the slot point, using the shrunken pivot.
                spawnedShapes[lerpBlockPosition].transform.position = poolPositions[lerpBlockPosition].position + spawnedShapes[lerpBlockPosition].transform.position - spawnedShapes[lerpBlockPosition].GetComponent<Blocks>().pivot.position;
                // z = -0.5 matches the depth SpawnBlocks gives waiting shapes.
                spawnedShapes[lerpBlockPosition].transform.position = new Vector3(spawnedShapes[lerpBlockPosition].transform.position.x, spawnedShapes[lerpBlockPosition].transform.position.y, -0.5f);
                for (int i = 0; i < spawnedShapes[lerpBlockPosition].GetComponent<Blocks>().blocks.Length; i++)
                {
                    // Cells end at exactly the board size of 0.965.
                    spawnedShapes[lerpBlockPosition].GetComponent<Blocks>().blocks[i].transform.localScale = new Vector3(0.965f * spawnedShapes[lerpBlockPosition].GetComponent<Blocks>().mirroredScale, 0.965f, 1);
                }

                // The selection is cleared only now, so no other shape can be picked while this
                // one slides home.
                currentSelectedBlock = null;
                // The shared timer resets so the next return starts from zero.
                lerpBlockTime = 0;
                // Clearing the flag re-enables input.
                lerpBlockBack = false;

                // Tutorial hand
                if (tutorialStep >= 1 && tutorialStep <= 3)
                {
                    // During scripted steps the hand reappears at the slot the current step
                    // requires, and its travel restarts.
                    if (tutorialStep == 1)
                        tutorialHand.transform.localPosition = new Vector3(-3.25f, -6f, tutorialHand.transform.localPosition.z);
                    else if (tutorialStep == 2)
                        tutorialHand.transform.localPosition = new Vector3(3.25f, -6f, tutorialHand.transform.localPosition.z);
                    else if (tutorialStep == 3)
                        tutorialHand.transform.localPosition = new Vector3(0f, -6f, tutorialHand.transform.localPosition.z);

                    // The hand's travel restarts from the slot.
                    tutorialHandMove = 0;

                    // The hand becomes visible again.
                    tutorialHand.SetActive(true);
                }
            }
        }
    }

    // Destroy rows or cols
    public void DeleteRowsCols()
    {
        // The two line counts are kept apart for the single-line achievements; totalDestroyed
        // drives the score table.
        int rowsDestroyed = 0;
        int colsDestroyed = 0;
        int totalDestroyed = 0;

        // Undo
        undoScore = score;
        // The displayed best score is saved alongside it, for Undo to write back to the stored
        // record.
        undoBestScore = bestScore;

        // Clear old undo removed blocks list
        undoRemovedBlocks.Clear();
        foreach (Transform child in undoPool)
        {
            Destroy(child.gameObject);
        }

        // Row i and column i are tested in the same pass. Cleared cells are not removed from the
        // grid here, so crossing lines are both detected. A cell at a crossing enters the list
        // once per line.
        for (int i = 0; i < areaSize; i++)
        {
            // Delete rows
            if (IsRowFull(i))
            {
                // The row's blocks go to the cleared list without leaving the grid, so a column
                // crossing it still tests as full.
                DeleteRow(i);
                rowsDestroyed++;
            }

            // Delete cols
            if (IsColFull(i))
            {
                // The column's blocks are handled the same way as a row's.
                DeleteCol(i);
                colsDestroyed++;
            }
        }

        // Rows + Cols
        totalDestroyed = rowsDestroyed + colsDestroyed;

        // All rows and cols destroyed -> increase my score -> show player message
        if (totalDestroyed == 1)
        {
            // Points by line count: 1 gives 100, 2 gives 300, 3 gives 600, 4 gives 1000, 5 gives
            // 2000, and 6 or more give 3000. For example, one row plus one column gives 2 lines
            // and +300.
            score += 100;
            msgScore.text = "+100";
            msgText.text = languageController.GetMessage(0);         // Excellent

            MusicController.musicController.PlaySounds(2);   // explode 1
        }
        else if (totalDestroyed == 2)
        {
            score += 300;
            msgScore.text = "+300";
            msgText.text = languageController.GetMessage(1);         // Great
            
            MusicController.musicController.PlaySounds(3);   // explode 2
        }
        else if (totalDestroyed == 3)
        {
            score += 600;
            msgScore.text = "+600";
            msgText.text = languageController.GetMessage(2);         // Cool
            
            MusicController.musicController.PlaySounds(4);   // explode 3
        }
        else if (totalDestroyed == 4)
        {
            score += 1000;
            msgScore.text = "+1000";
            msgText.text = languageController.GetMessage(3);         // Amazing
            
            MusicController.musicController.PlaySounds(5);   // explode 4
        }
        else if (totalDestroyed == 5)
        {
            score += 2000;
            msgScore.text = "+2000";
            msgText.text = languageController.GetMessage(4);         // Fantastic
            
            MusicController.musicController.PlaySounds(6);   // explode 5
        }
        else if (totalDestroyed >= 6)
        {
            score += 3000;
            msgScore.text = "+3000";
            msgText.text = languageController.GetMessage(5);         // Perfect!!!
            
            MusicController.musicController.PlaySounds(10);   // explode 6
        }
        else
        {
            // With no lines the texts are filled but the message is not activated, so nothing
            // shows.
            msgScore.text = string.Empty;
            msgText.text = languageController.GetMessage(0);         // Excellent
        }

        // Destroy rows or cols if greater than 0
        if (totalDestroyed > 0)
        {
            // Achievements
            if (tutorialStep == 0)
            {
                // Achievement counters are kept only in normal play. A single line is counted as a
                // row or a column; 2, 3 and 4 lines each have their own counter. Five or more
                // lines add to none of them.
                achievementScript.CheckAchievements(AchievementType.score, score);

                if (totalDestroyed == 1)
                {
                    if (rowsDestroyed == 1)
                    {
                        // The counter lives in PlayerPrefs, so it keeps growing across games.
                        int destroyedRows = PlayerPrefs.GetInt("destroyedRows") + 1;
                        PlayerPrefs.SetInt("destroyedRows", destroyedRows);
                        achievementScript.CheckAchievements(AchievementType.destroyedRows, destroyedRows);
                    }
                    else if (colsDestroyed == 1)
                    {
                        int destroyedCols = PlayerPrefs.GetInt("destroyedCols") + 1;
                        PlayerPrefs.SetInt("destroyedCols", destroyedCols);
                        achievementScript.CheckAchievements(AchievementType.destroyedCols, destroyedCols);
                    }
                }
                else if (totalDestroyed == 2)
                {
                    int destroyedDoubles = PlayerPrefs.GetInt("destroyedDoubles") + 1;
                    PlayerPrefs.SetInt("destroyedDoubles", destroyedDoubles);
                    achievementScript.CheckAchievements(AchievementType.destroyedDoubles, destroyedDoubles);
                }
                else if (totalDestroyed == 3)
                {
                    int destroyedTriples = PlayerPrefs.GetInt("destroyedTriples") + 1;
                    PlayerPrefs.SetInt("destroyedTriples", destroyedTriples);
                    achievementScript.CheckAchievements(AchievementType.destroyedTriples, destroyedTriples);
                }
                else if (totalDestroyed == 4)
                {
                    int destroyedQuads = PlayerPrefs.GetInt("destroyedQuads") + 1;
                    PlayerPrefs.SetInt("destroyedQuads", destroyedQuads);
                    achievementScript.CheckAchievements(AchievementType.destroyedQuads, destroyedQuads);
                }
            }
            
            // Screen shake
            Camera.main.GetComponent<ScreenShake>().VibrateForTime(0.25f, 0.1f);

            // Activate message
            msgText.color = new Color32(0, 255, 33, 255);
            msgScore.color = new Color32(0, 255, 33, 255);
            msgTimer = 0;
            // Activating the message starts FadeMessage's hold-and-fade timing.
            message.SetActive(true);
        }

        // Set player score
        SetScore();
        
        // Destroy effect
        for (int i = 0; i < undoRemovedBlocks.Count; i++)
        {
            // The chain is seeded only from cleared cells that belong to the shape just placed.
            // BlockDestruction spreads it from there to neighbouring cleared cells.
            if (placedBlocks.Contains(undoRemovedBlocks[i]))
            {
                // Destruct effect
                BlockDestruction(undoRemovedBlocks[i], 0.9f);
            }
        }

        // Is not empty
        if (undoRemovedBlocks.Count > 0)
        {
            // Keeps input locked until Update sees every cleared block inactive.
            explosionInProgress = true;
        }
    }

    // Placed block destruction
    public void BlockDestruction(GameObject placedBlock, float pitchScale)
    {
        // Each link in the chain raises the pitch by 0.1: the seed plays at 1.0, its neighbours at
        // 1.1, their neighbours at 1.2, and so on.
        float pitch = pitchScale + 0.1f;

        // The block's rounded local position is read as its grid cell.
        int columnPosX = Mathf.RoundToInt(placedBlock.transform.localPosition.x);   // 0, 1, 2, 3, 4, 5, 6, 7, 8 or 9
        int rowPosY = Mathf.RoundToInt(placedBlock.transform.localPosition.y);      // 0, 1, 2, 3, 4, 5, 6, 7, 8 or 9

        // A cell already released returns at once. This stops the chain from looping and absorbs
        // cells listed twice at crossings.
        if (!gameGridcol[columnPosX].row[rowPosY])
        {
            return;
        }

        // The destruct sound plays at this link's pitch.
        MusicController.musicController.PlayPitchingSounds(17, pitch);   // destruct block

        // The block's particles and fade-out start.
        placedBlock.GetComponent<ParticleSystem>().Play();
        placedBlock.GetComponent<Block>().FadeOut();
        // The cell is emptied so that a later call for the same cell returns at once.
        gameGridcol[columnPosX].row[rowPosY] = null;

        // The chain spreads to each of the four neighbours that is still in the grid, belongs to
        // this clear, and is not part of the placed shape (those are seeded directly). Each hop
        // waits 0.05 seconds, so the effect travels one cell per 0.05 seconds.
        if (columnPosX - 1 >= 0 && gameGridcol[columnPosX - 1].row[rowPosY] && !placedBlocks.Contains(gameGridcol[columnPosX - 1].row[rowPosY].gameObject) && undoRemovedBlocks.Contains(gameGridcol[columnPosX - 1].row[rowPosY].gameObject))
            StartCoroutine(BlockDestructionCour(gameGridcol[columnPosX - 1].row[rowPosY].gameObject, pitch));

        // Spreads to the right-hand neighbour under the same rules.
        if (columnPosX + 1 < areaSize && gameGridcol[columnPosX + 1].row[rowPosY] && !placedBlocks.Contains(gameGridcol[columnPosX + 1].row[rowPosY].gameObject) && undoRemovedBlocks.Contains(gameGridcol[columnPosX + 1].row[rowPosY].gameObject))
            StartCoroutine(BlockDestructionCour(gameGridcol[columnPosX + 1].row[rowPosY].gameObject, pitch));

        // Spreads to the neighbour below under the same rules.
        if (rowPosY - 1 >= 0 && gameGridcol[columnPosX].row[rowPosY - 1] && !placedBlocks.Contains(gameGridcol[columnPosX].row[rowPosY - 1].gameObject) && undoRemovedBlocks.Contains(gameGridcol[columnPosX].row[rowPosY - 1].gameObject))
            StartCoroutine(BlockDestructionCour(gameGridcol[columnPosX].row[rowPosY - 1].gameObject, pitch));

        // Spreads to the neighbour above under the same rules.
        if (rowPosY + 1 < areaSize && gameGridcol[columnPosX].row[rowPosY + 1] && !placedBlocks.Contains(gameGridcol[columnPosX].row[rowPosY + 1].gameObject) && undoRemovedBlocks.Contains(gameGridcol[columnPosX].row[rowPosY + 1].gameObject))
            StartCoroutine(BlockDestructionCour(gameGridcol[columnPosX].row[rowPosY + 1].gameObject, pitch));
    }

    // Block destruction delay
    private IEnumerator BlockDestructionCour(GameObject placedBlock, float pitchScale)
    {
        // The delay between one cell and the next in the chain.
        yield return new WaitForSeconds(0.05f);
        
        // The neighbour is destroyed at the same pitch; the 0.1 rise is added inside.
        BlockDestruction(placedBlock, pitchScale);
    }

    // Check if row is full
    public bool IsRowFull(int y)
    {
        // Any empty cell across columns 0 to areaSize - 1 makes the row not full.
        for (int i = 0; i < areaSize; i++)
        {
            if (gameGridcol[i].row[y] == null)
                return false;
        }

        return true;
    }

    // Check if column is full
    public bool IsColFull(int x)
    {
        // Any empty cell up rows 0 to areaSize - 1 makes the column not full.
        for (int i = 0; i < areaSize; i++)
        {
            if (gameGridcol[x].row[i] == null)
                return false;
        }

        return true;
    }

    // Destroy row
    public void DeleteRow(int y)
    {
        // Remove row
        for (int i = 0; i < areaSize; i++)
        {
            // Reparenting keeps the block's world position. Its grid entry stays set until
            // BlockDestruction empties it.
            gameGridcol[i].row[y].gameObject.transform.parent = undoPool;
            // The block joins the cleared list that Update polls and Undo restores.
            undoRemovedBlocks.Add(gameGridcol[i].row[y].gameObject);
        }
    }

    // Destroy col
    public void DeleteCol(int x)
    {
        // Remove col
        for (int i = 0; i < areaSize; i++)
        {
            // Same as DeleteRow, along column x.
            gameGridcol[x].row[i].gameObject.transform.parent = undoPool;
            // The block joins the cleared list that Update polls and Undo restores.
            undoRemovedBlocks.Add(gameGridcol[x].row[i].gameObject);
        }
    }

    // Fade message
    public void FadeMessage()
    {
        // The timer runs only while a message is showing.
        if (message.activeInHierarchy)
        {
            // At twice real time, the message holds for 1 second and fades over the next half
            // second.
            msgTimer += Time.deltaTime * 2;

            // Below 2 the message stays at full alpha.
            if (msgTimer > 2)
            {
                // At 3 the fade is complete, and the message is hidden.
                if (msgTimer >= 3)
                {
                    // The timer is held at 3 so the colour lerp below ends at exactly alpha 0.
                    msgTimer = 3;
                    message.SetActive(false);
                }

                // msgTimer - 2 runs from 0 to 1. For example, at 2.5 both texts are at half alpha.
                msgText.color = Color.Lerp(new Color32(0, 255, 33, 255), new Color32(0, 255, 33, 0), msgTimer - 2);
                msgScore.color = Color.Lerp(new Color32(0, 255, 33, 255), new Color32(0, 255, 33, 0), msgTimer - 2);
            }
        }
    }

    // Spawn new blocks in game
    public void SpawnBlocks()
    {
        // A new trio arrives only after the last of the three shapes has been placed.
        if (!spawnedShapes[0] && !spawnedShapes[1] && !spawnedShapes[2])
        {
            // One shape is made for each pool slot.
            for (int i = 0; i < poolPositions.Length; i++)
            {
                // Spawn random block
                int number = Random.Range(0, blockPrefabs.Length);
                // The new shape is created under spawnedShapesPool.
                spawnedShapes[i] = Instantiate(blockPrefabs[number], spawnedShapesPool);

                // Set random sprite for every block
                spawnedShapes[i].GetComponent<Blocks>().SetSprite(GetRandomBlockSprite());

                // Rotate pivot
                number = Random.Range(0, 4);
                spawnedShapes[i].transform.RotateAround(spawnedShapes[i].GetComponent<Blocks>().pivot.position, Vector3.forward, 90 * number);

                // Mirrored scale
                number = Random.Range(0, 2);
                if (number == 0)
                    spawnedShapes[i].GetComponent<Blocks>().mirroredScale = -1;
                else
                    spawnedShapes[i].GetComponent<Blocks>().mirroredScale = 1;

                // Rotate blocks
                for (int j = 0; j < spawnedShapes[i].GetComponent<Blocks>().blocks.Length; j++)
                {
                    // scale and rotation
                    spawnedShapes[i].GetComponent<Blocks>().blocks[j].transform.localScale = new Vector3(0.965f * spawnedShapes[i].GetComponent<Blocks>().mirroredScale, 0.965f, 1);
                    // Each cell is rotated back by the shape's angle, with the sign flipped when
                    // mirrored, so the cell sprites stay upright whatever the shape's turn.
                    spawnedShapes[i].GetComponent<Blocks>().blocks[j].transform.eulerAngles -= new Vector3(0, 0, spawnedShapes[i].transform.eulerAngles.z * spawnedShapes[i].GetComponent<Blocks>().mirroredScale);
                }
                // The pivot is rotated back by the same angle as the cells.
                spawnedShapes[i].GetComponent<Blocks>().pivot.transform.eulerAngles -= new Vector3(0, 0, spawnedShapes[i].transform.eulerAngles.z);

                // Shape scale to 0.5, change position
                spawnedShapes[i].transform.localScale = new Vector3(0.5f * spawnedShapes[i].GetComponent<Blocks>().mirroredScale, 0.5f, 1);
                // Adding the shape-to-pivot offset puts the pivot, not the shape's origin, on the
                // slot point.
                spawnedShapes[i].transform.position = poolPositions[i].position + spawnedShapes[i].transform.position - spawnedShapes[i].GetComponent<Blocks>().pivot.position;
                // z = -0.5 is the depth waiting shapes sit at.
                spawnedShapes[i].transform.position = new Vector3(spawnedShapes[i].transform.position.x, spawnedShapes[i].transform.position.y, -0.5f);

                // Fade in
                for (int j = 0; j < spawnedShapes[i].GetComponent<Blocks>().blocks.Length; j++)
                {
                    // Each cell fades in as the shape appears.
                    spawnedShapes[i].GetComponent<Blocks>().blocks[j].GetComponent<Block>().FadeIn();
                }
            }
        }
    }

    // Get random block Sprite
    public Sprite GetRandomBlockSprite()
    {
        Sprite[] spriteSheet;
        // A missing key reads as 0, which selects the first sheet.
        int usedBlocks = PlayerPrefs.GetInt("usedBlocks");
        // A null entry falls back to sheet 0.
        if (blockSprites[usedBlocks] == null)
            spriteSheet = blockSprites[0].sprites;
        else
            spriteSheet = blockSprites[usedBlocks].sprites; 
        
        // The sprite is picked at random from the chosen sheet.
        int number = Random.Range(0, spriteSheet.Length);

        return spriteSheet[number];
    }

    // Get block Sprite
    public Sprite GetBlockSpriteTutorial(int number = -1)
    {
        Sprite[] spriteSheet;
        // The sheet is chosen the same way as in GetRandomBlockSprite.
        int usedBlocks = PlayerPrefs.GetInt("usedBlocks");
        if (blockSprites[usedBlocks] == null)
            spriteSheet = blockSprites[0].sprites;
        else
            spriteSheet = blockSprites[usedBlocks].sprites; 

        // 0 returns the first sprite of the sheet. 1 returns any sprite except the first, unless
        // the sheet has only one. Any other value returns any sprite. For example, with 5 sprites,
        // 1 draws from indices 1 to 4.
        if (number == 0)
            return spriteSheet[0];
        else if(number == 1)
        {
            // Random.Range excludes the upper bound, so this draws from index 1 to the last.
            int randomNumber = Random.Range(1, spriteSheet.Length);
            // A one-sprite sheet would give the empty range (1, 1), so index 0 is used instead.
            if (spriteSheet.Length == 1)
                randomNumber = 0;

            return spriteSheet[randomNumber];
        }
        else
        {
            // Any sprite in the sheet can be drawn.
            int randomNumber = Random.Range(0, spriteSheet.Length);
            return spriteSheet[randomNumber];
        }
    }

    // Placing highlight
    public void Hover()
    {
        // Highlights from the previous frame are reset first, so only the current position's lines
        // stay lit.
        for (int i = 0; i < hoverList.Count; i++)
        {
            hoverList[i].GetComponent<Block>().SetDefaultSprite();
        }
        // Starts the highlight list for this frame empty.
        hoverList.Clear();

        // If hover block doesn't exist -> spawn new one
        if (!hoverBlock)
        {
            // The ghost is a copy of the dragged shape under the same parent.
            hoverBlock = Instantiate(currentSelectedBlock, currentSelectedBlock.transform.parent);
            hoverBlock.transform.localScale = currentSelectedBlock.transform.localScale;
            // Parked off the board until a valid position is known.
            hoverBlock.transform.localPosition = new Vector3(-20f, -20f, -0.5f);
            // The ghost carries the dragged shape's sprite.
            hoverBlock.GetComponent<Blocks>().SetSprite(currentSelectedBlock.GetComponent<Blocks>().GetActualSprite());

            for (int i = 0; i < hoverBlock.GetComponent<Blocks>().blocks.Length; i++)
            {
                hoverBlock.GetComponent<Blocks>().blocks[i].transform.localScale = new Vector3(0.965f * hoverBlock.GetComponent<Blocks>().mirroredScale, 0.965f, 1);
                // Alpha 80 of 255 makes the ghost about a third opaque.
                hoverBlock.GetComponent<Blocks>().blocks[i].GetComponent<SpriteRenderer>().color = new Color32(255, 255, 255, 80);
            }
        }

        // Position
        int columnPosX = Mathf.RoundToInt(currentSelectedBlock.transform.localPosition.x);
        int rowPosY = Mathf.RoundToInt(currentSelectedBlock.transform.localPosition.y);
        // z = -0.5 is the board depth.
        hoverBlock.transform.localPosition = new Vector3(columnPosX, rowPosY, -0.5f);

        // If there is place to place block, calculate eye positions
        for (int i = 0; i < hoverBlock.GetComponent<Blocks>().blocks.Length; i++)
        {
            // The ghost cell's world position minus the grid origin gives its column.
            int checkX = Mathf.RoundToInt(hoverBlock.GetComponent<Blocks>().blocks[i].transform.position.x - transform.localPosition.x);
            // The same subtraction on y gives the cell's row.
            int checkY = Mathf.RoundToInt(hoverBlock.GetComponent<Blocks>().blocks[i].transform.position.y - transform.localPosition.y);

            // If block outside game area -> return
            if (checkX < 0 || checkX >= areaSize || checkY < 0 || checkY >= areaSize || gameGridcol[checkX].row[checkY])
            {
                // The ghost is parked off the board.
                hoverBlock.transform.localPosition = new Vector3(-20f, -20f, -0.5f);
                // Returns before any line is checked.
                return;
            }
        }

        // Column to highlight
        for (int i = 0; i < areaSize; i++)
        {
            // Each column that the ghost would complete adds its occupied cells to hoverList.
            CheckColHover(i, hoverList);
        }
        
        // Row to highlight
        for (int i = 0; i < areaSize; i++)
        {
            // Each row is checked the same way.
            CheckRowHover(i, hoverList);
        }
        
        // Set Highlight
        for (int i = 0; i < hoverList.Count; i++)
        {
            // Cells of lines that would clear take the dragged shape's sprite as a preview.
            // SetDefaultSprite restores them on the next frame or on release.
            hoverList[i].GetComponent<Block>().SetSprite(hoverBlock.GetComponent<Blocks>().GetActualSprite());
        }
    }

    // Hover column
    public void CheckColHover(int x, List<GameObject> list)
    {
        // Check if colum is full and add to list
        for (int y = 0; y < areaSize; y++)
        {
            // First pass: the column counts as completable only if every cell is either occupied
            // or covered by a ghost cell that lands on an empty cell.
            bool includedInCheck = false;
            // Every ghost cell is compared with this cell.
            for (int j = 0; j < hoverBlock.GetComponent<Blocks>().blocks.Length; j++)
            {
                // The ghost cell's world position minus the grid origin gives its column.
                int checkX = Mathf.RoundToInt(hoverBlock.GetComponent<Blocks>().blocks[j].transform.position.x - transform.localPosition.x);
                // The same subtraction on y gives the ghost cell's row.
                int checkY = Mathf.RoundToInt(hoverBlock.GetComponent<Blocks>().blocks[j].transform.position.y - transform.localPosition.y);
                // A ghost cell counts only where the grid cell is still empty.
                if (x == checkX && y == checkY && !gameGridcol[x].row[y])
                    includedInCheck = true;
            }

            // If row not full -> break
            if (!includedInCheck && gameGridcol[x].row[y] == null)
                return;
        }

        // Add to list
        for (int y = 0; y < areaSize; y++)
        {
            // Second pass: only the cells already on the board are added. For example, a column
            // with 8 blocks that the ghost finishes with 2 cells adds those 8 blocks.
            bool includedInCheck = false;
            // The same coverage test is repeated for each cell in the second pass.
            for (int j = 0; j < hoverBlock.GetComponent<Blocks>().blocks.Length; j++)
            {
                int checkX = Mathf.RoundToInt(hoverBlock.GetComponent<Blocks>().blocks[j].transform.position.x - transform.localPosition.x);
                int checkY = Mathf.RoundToInt(hoverBlock.GetComponent<Blocks>().blocks[j].transform.position.y - transform.localPosition.y);
                // A ghost cell counts only where the grid cell is still empty.
                if (x == checkX && y == checkY && !gameGridcol[x].row[y])
                    includedInCheck = true;
            }
            
            // If row not full -> break
            if (!includedInCheck && gameGridcol[x].row[y] == null)
                return;
            else if (!includedInCheck && gameGridcol[x].row[y])
                list.Add(gameGridcol[x].row[y].gameObject);
        }
    }

    // Hover row
    public void CheckRowHover(int y, List<GameObject> list)
    {
        // Check if row is full and add to list
        for (int x = 0; x < areaSize; x++)
        {
            // The same two-pass test as CheckColHover, along row y, with cell positions read from
            // the dragged shape itself.
            bool includedInCheck = false;
            // Every cell of the dragged shape is compared with this cell.
            for (int j = 0; j < currentSelectedBlock.GetComponent<Blocks>().blocks.Length; j++)
            {
                // The shape cell's world position minus the grid origin gives its column.
                int checkX = Mathf.RoundToInt(currentSelectedBlock.GetComponent<Blocks>().blocks[j].transform.position.x - transform.localPosition.x);
                // The same subtraction on y gives the shape cell's row.
                int checkY = Mathf.RoundToInt(currentSelectedBlock.GetComponent<Blocks>().blocks[j].transform.position.y - transform.localPosition.y);
                // A shape cell counts only where the grid cell is still empty.
                if (x == checkX && y == checkY && !gameGridcol[x].row[y])
                    includedInCheck = true;
            }

            // If row not full -> break
            if (!includedInCheck && gameGridcol[x].row[y] == null)
                return;
        }

        // Add to list
        for (int x = 0; x < areaSize; x++)
        {
            // Second pass: only the cells already on the board are added.
            bool includedInCheck = false;
            // The same coverage test is repeated for each cell in the second pass.
            for (int j = 0; j < currentSelectedBlock.GetComponent<Blocks>().blocks.Length; j++)
            {
                int checkX = Mathf.RoundToInt(currentSelectedBlock.GetComponent<Blocks>().blocks[j].transform.position.x - transform.localPosition.x);
                int checkY = Mathf.RoundToInt(currentSelectedBlock.GetComponent<Blocks>().blocks[j].transform.position.y - transform.localPosition.y);
                // A shape cell counts only where the grid cell is still empty.
                if (x == checkX && y == checkY && !gameGridcol[x].row[y])
                    includedInCheck = true;
            }
            
            // If row not full -> break
            if (!includedInCheck && gameGridcol[x].row[y] == null)
                return;
            else if (!includedInCheck && gameGridcol[x].row[y])
                list.Add(gameGridcol[x].row[y].gameObject);
        }
    }

    // Undo last placed block
    public void Undo()
    {
        // Undo needs a stored shape and an idle board with nothing held.
        if (!undoBlock || isGameOver || explosionInProgress || lerpBlockBack || placingBlock || currentSelectedBlock)
            return;

        // A further requirement: the counter must have reached 10.
        if (undoStacks < 10)
            return;

        // Sound
        MusicController.musicController.PlaySounds(7);   // undo

        // Recover removed blocks on getted undo position
        for (int i = 0; i < undoRemovedBlocks.Count; i++)
        {
            // Destroy particles
            undoRemovedBlocks[i].GetComponent<Block>().SetDefaultSprite();

            // Activate
            undoRemovedBlocks[i].SetActive(true);

            // Set alpha to 1
            undoRemovedBlocks[i].GetComponent<Block>().FadeIn();

            // Resubscribe removed block to game array and recover original sprite
            int columnPosX = Mathf.RoundToInt(undoRemovedBlocks[i].transform.position.x - undoPool.position.x);      // 0, 1, 2, 3, 4, 5, 6, 7, 8 or 9
            // The same subtraction on y gives its row.
            int rowPosY = Mathf.RoundToInt(undoRemovedBlocks[i].transform.position.y - undoPool.position.y);         // 0, 1, 2, 3, 4, 5, 6, 7, 8 or 9
            // The block is put back into its grid cell.
            gameGridcol[columnPosX].row[rowPosY] = undoRemovedBlocks[i].transform;
            // Reparenting to placedBlocksPool puts the block back among the board blocks.
            gameGridcol[columnPosX].row[rowPosY].gameObject.transform.parent = placedBlocksPool;
        }

        // Remove blocks from game array
        for (int i = 0; i < undoBlock.GetComponent<Blocks>().blocks.Length; i++)
        {
            // The undo copy still sits where the shape was placed, so its cells point at the board
            // blocks to remove.
            undoBlock.GetComponent<Blocks>().blocks[i].transform.localScale = new Vector3(0.965f * undoBlock.GetComponent<Blocks>().mirroredScale, 0.965f, 1);

            // Block position on vertical border
            int columnPosX = Mathf.RoundToInt(undoBlock.GetComponent<Blocks>().blocks[i].transform.position.x - transform.localPosition.x);
            // The same subtraction on y gives the row.
            int rowPosY = Mathf.RoundToInt(undoBlock.GetComponent<Blocks>().blocks[i].transform.position.y - transform.localPosition.y);
            // The board block of the undone placement is destroyed.
            Destroy(gameGridcol[columnPosX].row[rowPosY].gameObject);
            // Its grid cell becomes empty.
            gameGridcol[columnPosX].row[rowPosY] = null;
        }

        // If selected position full
        if (spawnedShapes[undoPosition])
        {
            // Destroy all
            for (int i = 0; i < spawnedShapes.Length; i++)
            {
                // Each slot's shape is destroyed.
                Destroy(spawnedShapes[i]);

                // Clear spawned shapes
                spawnedShapes[i] = null;
            }
        }

        // Undo block lerp
        undoBlock.SetActive(true);
        spawnedShapes[undoPosition] = undoBlock;
        lerpBlockBack = true;
        lerpBlockPosition = undoPosition;
        // The slide starts from the copy's board position.
        lerpBlockVector = spawnedShapes[undoPosition].transform.position;
        // Its cells start at the board size of 0.965, not the drag size.
        lerpBlockScale = new Vector3(0.965f * undoBlock.GetComponent<Blocks>().mirroredScale, 0.965f, 1);

        // Score
        score = undoScore;
        // The stored record is overwritten with the snapshot.
        PlayerPrefs.SetInt("bestScore", undoBestScore);
        // Redraws both labels.
        SetScore();

        // Undo
        undoButton.interactable = false;
        // From 10 back to 0, so ten more placements are needed before the next undo. Only one move
        // can be undone, because undoBlock is cleared below.
        undoStacks -= 10;
        // The countdown text shows 10 again.
        undoStacksText.text = string.Empty + (10 - undoStacks);
        // The countdown text is shown again.
        undoStacksText.gameObject.SetActive(true);

        // Clear undo
        undoBlock = null;
        // -1 marks that there is nothing left to undo.
        undoPosition = -1;

        // Achievements
        if (tutorialStep == 0)
        {
            // The undo counter lives in PlayerPrefs and grows across games.
            int undoUsed = PlayerPrefs.GetInt("undoUsed") + 1;
            PlayerPrefs.SetInt("undoUsed", undoUsed);
            achievementScript.CheckAchievements(AchievementType.undo, undoUsed);
        }

        // Tutorial step - unlock 4 -> 5
        if (tutorialStep == 4)
        {
            // Tutorial hand inactive
            tutorialHand.SetActive(false);
        }

        // Game over
        if (IsGameOver())
        {
            isGameOver = true;
            GreyOutBlocks();
        }
    }

    // Check if there is free space on board
    public bool IsGameOver()
    {
        // gameOver stays true unless some waiting shape fits somewhere.
        bool gameOver = true;
        // Counts every fitting pair of shape and origin across all slots, not just the number of
        // shapes that fit.
        int canPlaceCount = 0;

        // Hint clear
        foreach (Transform child in hintPool)
        {
            // Hints are rebuilt on every call, so old markers are destroyed first.
            Destroy(child.gameObject);
        }
        // The hint lists are emptied to match.
        hintList.Clear();
        hintListObjects.Clear();

        // Spawned shapes
        for (int i = 0; i < spawnedShapes.Length; i++)
        {
            bool canPlace = false;

            // Empty slots are skipped.
            if (!spawnedShapes[i])
                continue;

            // The shape's pose is saved here and restored after the scan.
            Vector3 defaultShapePos = spawnedShapes[i].transform.localPosition;

            // All map
            for (int b = 0; b < areaSize; b++)
            {
                for (int j = 0; j < areaSize; j++)
                {
                    // Check for current position and rotation if there is free space
                    spawnedShapes[i].transform.localPosition = new Vector3(b, j, spawnedShapes[i].transform.localPosition.z);
                    spawnedShapes[i].transform.localScale = new Vector3(spawnedShapes[i].GetComponent<Blocks>().mirroredScale, 1, 1);
                    // Tests this origin against the board.
                    bool shapeCanPlace = CheckPosition(spawnedShapes[i]);
                
                    if (shapeCanPlace)
                    {
                        gameOver = false;
                        canPlace = true;
                        // One more fitting placement is counted.
                        canPlaceCount++;

                        // Add hint for Blocks
                        if (hintList.Count == 0)
                        {
                            // The origin is rounded so the hint cells below land on whole grid
                            // cells.
                            spawnedShapes[i].transform.localPosition = new Vector3(Mathf.RoundToInt(spawnedShapes[i].transform.localPosition.x), Mathf.RoundToInt(spawnedShapes[i].transform.localPosition.y), spawnedShapes[i].transform.localPosition.z);

                            // Place blocks in game area
                            for (int k = 0; k < spawnedShapes[i].GetComponent<Blocks>().blocks.Length; k++)
                            {
                                // The shape cell's world position minus the grid origin gives its
                                // column.
                                int columnPosX = Mathf.RoundToInt(spawnedShapes[i].GetComponent<Blocks>().blocks[k].transform.position.x - transform.localPosition.x);  // 0, 1, 2, 3, 4, 5, 6, 7, 8 or 9
                                // The same subtraction on y gives its row.
                                int rowPosY = Mathf.RoundToInt(spawnedShapes[i].GetComponent<Blocks>().blocks[k].transform.position.y - transform.localPosition.y);     // 0, 1, 2, 3, 4, 5, 6, 7, 8 or 9

                                // Each cell of the fitting placement is stored as a hint position.
                                hintList.Add(new Vector3(columnPosX, rowPosY, spawnedShapes[i].transform.localPosition.z));
                            }
                        }
                    }
                }
            }

            // The shape goes back to its pool pose at half size.
            spawnedShapes[i].transform.localPosition = defaultShapePos;
            // Half size, keeping the mirror sign.
            spawnedShapes[i].transform.localScale = new Vector3(0.5f * spawnedShapes[i].GetComponent<Blocks>().mirroredScale, 0.5f, 1);

            // No free space for current shape and rotation
            if (tutorialStep == 0)
            {
                // In normal play, shapes that fit nowhere are greyed and the others are restored,
                // so the greying tracks the board after every move.
                if (!canPlace)
                {
                    // Each cell of a shape that fits nowhere is greyed.
                    for (int j = 0; j < spawnedShapes[i].GetComponent<Blocks>().blocks.Length; j++)
                    {
                        spawnedShapes[i].GetComponent<Blocks>().blocks[j].GetComponent<Block>().GreyOut();
                    }
                }
                else
                {
                    // Each cell of a shape that fits is restored.
                    for (int j = 0; j < spawnedShapes[i].GetComponent<Blocks>().blocks.Length; j++)
                    {
                        spawnedShapes[i].GetComponent<Blocks>().blocks[j].GetComponent<Block>().GreyIn();
                    }
                }
            }
        }

        // Place one-block in game for block hint
        if (canPlaceCount == 1)
        {
            for (int i = 0; i < hintList.Count; i++)
            {
                // A marker is placed at each hint cell.
                GameObject hintGO = Instantiate(hintPrefab, hintPool);
                hintGO.transform.localPosition = hintList[i];
                hintListObjects.Add(hintGO);
            }
        }

        // Tutorial -> Continue or Game over
        if (tutorialStep > 0)
        {
            // Tutorial play never ends in game over.
            gameOver = false;
            tutorialStep++;
            // The setup for the new step runs.
            TutorialStep();
        }

        // A finished game clears the save, so the next start deals a new board. A live normal game
        // is saved after every move. This includes the call where step 13 has just set
        // tutorialStep back to 0.
        if (gameOver)
        {
            PlayerPrefs.SetInt("gameSaved", 0);
        }
        else
        {
            if (tutorialStep == 0)
            {
                PlayerPrefs.SetInt("gameSaved", 1);
                // Writes the board, shapes, undo data and scores to PlayerPrefs.
                SaveProgress();
            }
        }

        return gameOver;
    }

    // Game over -> grey out blocks
    public void GreyOutBlocks()
    {
        // Collects every block on the board under placedBlocksPool; the Contains test keeps each
        // block once.
        List<GameObject> boardBlocks = new List<GameObject>();

        // Blocks in pool
        foreach (Transform child in placedBlocksPool)
        {
            // Each block is added only once.
            if (!boardBlocks.Contains(child.gameObject))
                boardBlocks.Add(child.gameObject);
        }

        // Shuffle blocks
        for (int i = 0; i < boardBlocks.Count; i++)
        {
            // Temporary storage of the current value
            GameObject temp = boardBlocks[i];

            // Random index from the remaining range
            int rand = Random.Range(i, boardBlocks.Count);

            // Moves the value of the new index into the current index
            boardBlocks[i] = boardBlocks[rand];

            // Restoring the value of the current index with the value of the new index LIST[new] = TEMP
            boardBlocks[rand] = temp;
        }

        // Grey out - one by one
        StartCoroutine(GreyOut(boardBlocks));
    }
 
    // Grey out - one by one
    public IEnumerator GreyOut(List<GameObject> list)
    {
        // A half-second pause before the board starts greying.
        yield return new WaitForSeconds(0.5f);

        // The grey-out sound plays once for the whole sequence.
        MusicController.musicController.PlaySounds(18);   // grey out blocks (game over)

        // Blocks in pool
        for (int i = 0; i < list.Count; i++)
        {
            // One block is greyed per frame, so a full board of 100 blocks takes 100 frames.
            list[i].GetComponent<Block>().GreyOut();
            yield return null;
        }

        // The result screen follows once every block is grey.
        StartCoroutine(ShowResultScreen());
    }

    // Show result screen
    public IEnumerator ShowResultScreen()
    {
        // A further half-second pause after the grey-out.
        yield return new WaitForSeconds(0.5f);

        // Passes the final score and the record as it stood when the game began.
        sceneController.ToResult(score, oldBestScore);
    }

    // Check if block in given block can be placed on the map
    public bool CheckPosition(GameObject block)
    {
        // Save temporary variables
        Vector3 blockTempPos = block.transform.localPosition;

        // Block position correcting to the nearest int
        block.transform.localPosition = new Vector3(Mathf.RoundToInt(block.transform.localPosition.x), Mathf.RoundToInt(block.transform.localPosition.y), block.transform.localPosition.z);

        // Tutorial
        if (tutorialStep >= 1 && tutorialStep <= 3)
        {
            // In tutorial steps 1 to 3, only the origin (4,4) is accepted, whatever the board
            // holds.
            if (block.transform.localPosition.x == 4 && block.transform.localPosition.y == 4)
            {
                // Restoring temporary block position
                block.transform.localPosition = blockTempPos;
                // Accepts the scripted origin.
                return true;
            }
            else
                return false;
        }

        // If there is place to place block, calculate eye positions
        for (int i = 0; i < block.GetComponent<Blocks>().blocks.Length; i++)
        {
            // The cell's world position minus the grid origin gives its column.
            int checkX = Mathf.RoundToInt(block.GetComponent<Blocks>().blocks[i].transform.position.x - transform.localPosition.x);   // 0, 1, 2, 3, 4, 5, 6, 7, 8 or 9
            // The same subtraction on y gives its row.
            int checkY = Mathf.RoundToInt(block.GetComponent<Blocks>().blocks[i].transform.position.y - transform.localPosition.y);   // 0, 1, 2, 3, 4, 5, 6, 7, 8 or 9

            // If block outside game area -> return
            if (checkX < 0 || checkX >= areaSize || checkY < 0 || checkY >= areaSize || gameGridcol[checkX].row[checkY])
            {
                // Restoring temporary block position
                block.transform.localPosition = blockTempPos;
                // Rejects the position.
                return false;
            }
        }

        // Restoring temporary block position
        block.transform.localPosition = blockTempPos;
        // Every cell is on the board and empty, so the position fits.
        return true;
    }

    // Tutorial steps
    public void TutorialStep()
    {
        // Tutorial hand
        if (tutorialStep >= 1 && tutorialStep <= 3)
        {
            // The hand resets to normal size, since step 12 pulses its scale.
            tutorialHand.transform.localScale = Vector3.one;
            
            // The hand starts at the slot the step requires: left for step 1, right for step 2,
            // middle for step 3.
            if (tutorialStep == 1)
                tutorialHand.transform.localPosition = new Vector3(-3.25f, -6f, tutorialHand.transform.localPosition.z);
            else if (tutorialStep == 2)
                tutorialHand.transform.localPosition = new Vector3(3.25f, -6f, tutorialHand.transform.localPosition.z);
            else if (tutorialStep == 3)
                tutorialHand.transform.localPosition = new Vector3(0f, -6f, tutorialHand.transform.localPosition.z);

            // The hand's travel restarts from the slot.
            tutorialHandMove = 0;
            
            // While a shape is sliding back, LerpBlockInPool shows the hand once it arrives.
            if (!lerpBlockBack)
                tutorialHand.SetActive(true);
        }

        // Step 1 fills columns 4 and 5 in every row except row 4. A two-cell piece at (4,4) and
        // (5,4) then completes both columns.
        if (tutorialStep == 1)
        {
            // Row fill
            for (int i = 0; i < areaSize; i++)
            {
                if (i != 4)
                {
                    for (int j = 4; j <= 5; j++)
                    {
                        GameObject block = Instantiate(blockPrefab, placedBlocksPool);
                        // Board blocks use the first sprite; the tutorial shapes below are given a
                        // different one.
                        block.GetComponent<Block>().SetDefaultSprite(GetBlockSpriteTutorial(0));

                        block.GetComponent<Block>().FadeIn();
                        block.transform.localScale = new Vector3(0.965f, 0.965f, 1);
                        block.transform.localPosition = new Vector3(j, i, -0.5f);

                        // Registers the tutorial block in its grid cell.
                        gameGridcol[j].row[i] = block.transform;
                    }
                }
            }

            // The three scripted shapes for step 1, unmirrored. false gives each shape a sprite
            // other than the board's first sprite.
            SpawnConcreteBlock(0, 0, ShapeType.I2, 1, false);
            SpawnConcreteBlock(1, 0, ShapeType.O22, 1, false);
            SpawnConcreteBlock(2, 1, ShapeType.I3, 1, false);

            // Hint
            hintList.Clear();
            // The two hint cells match the gap the step-1 piece fills.
            hintList.Add(new Vector3(4, 4, spawnedShapes[0].transform.localPosition.z));
            hintList.Add(new Vector3(5, 4, spawnedShapes[0].transform.localPosition.z));

            for (int i = 0; i < hintList.Count; i++)
            {
                // A marker is placed at each hint cell.
                GameObject hintGO = Instantiate(hintPrefab, hintPool);
                hintGO.transform.localPosition = hintList[i];
                hintListObjects.Add(hintGO);
            }
        }
        else if (tutorialStep == 2)
        {
            // Row fill
            for (int i = 0; i < areaSize; i++)
            {
                if (i != 4)
                {
                    for (int j = 4; j <= 6; j++)
                    {
                        // Each filler block is created under placedBlocksPool.
                        GameObject block = Instantiate(blockPrefab, placedBlocksPool);
                        block.GetComponent<Block>().SetDefaultSprite(GetBlockSpriteTutorial(0));

                        block.GetComponent<Block>().FadeIn();
                        block.transform.localScale = new Vector3(0.965f, 0.965f, 1);
                        block.transform.localPosition = new Vector3(i, j, -0.5f);

                        // Registers the filler block in its grid cell.
                        gameGridcol[i].row[j] = block.transform;
                    }
                }
            }

            // Hint
            hintList.Clear();
            // The hint cells match the three-cell gap.
            hintList.Add(new Vector3(4, 4, spawnedShapes[2].transform.localPosition.z));
            hintList.Add(new Vector3(4, 5, spawnedShapes[2].transform.localPosition.z));
            hintList.Add(new Vector3(4, 6, spawnedShapes[2].transform.localPosition.z));

            for (int i = 0; i < hintList.Count; i++)
            {
                // A marker is placed at each hint cell.
                GameObject hintGO = Instantiate(hintPrefab, hintPool);
                hintGO.transform.localPosition = hintList[i];
                hintListObjects.Add(hintGO);
            }
        }
        else if (tutorialStep == 3)
        {
            // Row fill
            for (int i = 0; i < areaSize; i++)
            {
                if (i != 4 && i != 5)
                {
                    for (int j = 4; j <= 5; j++)
                    {
                        // Each row filler block is created under placedBlocksPool.
                        GameObject block = Instantiate(blockPrefab, placedBlocksPool);
                        block.GetComponent<Block>().SetDefaultSprite(GetBlockSpriteTutorial(0));

                        block.GetComponent<Block>().FadeIn();
                        block.transform.localScale = new Vector3(0.965f, 0.965f, 1);
                        block.transform.localPosition = new Vector3(i, j, -0.5f);

                        // Registers the row filler block in its grid cell.
                        gameGridcol[i].row[j] = block.transform;
                    }
                }
            }

            // Column fill
            for (int i = 0; i < areaSize; i++)
            {
                if (i != 4 && i != 5)
                {
                    for (int j = 4; j <= 5; j++)
                    {
                        // Each column filler block is created under placedBlocksPool.
                        GameObject block = Instantiate(blockPrefab, placedBlocksPool);
                        block.GetComponent<Block>().SetDefaultSprite(GetBlockSpriteTutorial(0));

                        block.GetComponent<Block>().FadeIn();
                        block.transform.localScale = new Vector3(0.965f, 0.965f, 1);
                        block.transform.localPosition = new Vector3(j, i, -0.5f);

                        // Registers the column filler block in its grid cell.
                        gameGridcol[j].row[i] = block.transform;
                    }
                }
            }

            // Hint
            hintList.Clear();
            // The hint cells match the central 2 by 2 gap.
            hintList.Add(new Vector3(4, 4, spawnedShapes[1].transform.localPosition.z));
            hintList.Add(new Vector3(4, 5, spawnedShapes[1].transform.localPosition.z));
            hintList.Add(new Vector3(5, 4, spawnedShapes[1].transform.localPosition.z));
            hintList.Add(new Vector3(5, 5, spawnedShapes[1].transform.localPosition.z));

            for (int i = 0; i < hintList.Count; i++)
            {
                // A marker is placed at each hint cell.
                GameObject hintGO = Instantiate(hintPrefab, hintPool);
                hintGO.transform.localPosition = hintList[i];
                hintListObjects.Add(hintGO);
            }
        }
        else if (tutorialStep == 4)
        {
            // Score, best score
            score = 0;
            // The record as it stood when the tutorial began is shown again.
            bestScore = oldBestScore;
            bestScoreText.text = string.Empty + bestScore;
            // Redraws both labels for the reset score.
            SetScore();

            // Tutorial hand inactive
            tutorialHand.SetActive(false);

            // Message move
            tutorialMsg.transform.localPosition = new Vector3(4.5f, 0.75f, 0f);
            // The step 4 timeline in TutorialUpdate starts from zero.
            tutorialHandMove = 0;

            // Sound
            tutorialSound = true;
        }
        else if (tutorialStep == 5)
        {
            // Stand new blocks
            tutorialSpawnPool.color = Color.white;
            // Steps 5, 8 and 11 deal fixed shapes with random sprites. Steps 6, 9 and 10 have no
            // setup and pass on the next placement.
            SpawnConcreteBlock(0, 0, ShapeType.I1, 1, true);
            SpawnConcreteBlock(1, 0, ShapeType.T, 1, true);
            SpawnConcreteBlock(2, 0, ShapeType.Z, 1, true);

            // Message fade out
            tutorialMsg.FadeOut(1f, false);
        }
        else if (tutorialStep == 7)
        {
            // Message
            tutorialMsg.SetText(languageController.GetTutorialMsg(2));
            // The tutorial text returns to its place above the board.
            tutorialMsg.transform.localPosition = new Vector3(4.5f, 7.5f, 0f);
            // The text fades in over 1 second.
            tutorialMsg.FadeIn(1f);
        }
        else if (tutorialStep == 8)
        {
            // Message fade out
            tutorialMsg.FadeOut(1f, false);

            // Stand new blocks
            SpawnConcreteBlock(0, 0, ShapeType.L32, 1, true);
            // The fixed shapes for step 8.
            SpawnConcreteBlock(1, 0, ShapeType.I3, 1, true);
            SpawnConcreteBlock(2, 1, ShapeType.Z, 1, true);
        }
        else if (tutorialStep == 11)
        {
            // Stand new blocks
            SpawnConcreteBlock(0, 1, ShapeType.T, 1, true);
            // The fixed shapes for step 11.
            SpawnConcreteBlock(1, 0, ShapeType.L22, 1, true);
            SpawnConcreteBlock(2, 1, ShapeType.I2, 1, true);
        }
        else if (tutorialStep == 12)
        {
            // Message
            tutorialMsg.SetText(languageController.GetTutorialMsg(3));
            // The tutorial text returns to its place above the board.
            tutorialMsg.transform.localPosition = new Vector3(4.5f, 7.5f, 0f);
            // The text fades in over 1 second.
            tutorialMsg.FadeIn(1f);

            // Tutorial hand
            tutorialHandMove = 0;
            // The hand sits below the pool and pulses in place; SelectBlockFromPool ignores input
            // during this step.
            tutorialHand.transform.localPosition = new Vector3(0f, -8.6f, tutorialHand.transform.localPosition.z);
            // The hand's scale starts at normal before pulsing.
            tutorialHand.transform.localScale = Vector3.one;
            // The hand becomes visible.
            tutorialHand.SetActive(true);
        }
        else if (tutorialStep == 13)
        {
            // Stop blink
            tutorialHandMove = 0;

            // Message fade out
            tutorialMsg.transform.localPosition = new Vector3(4.5f, 7.5f, 0f);
            // The tutorial text fades out.
            tutorialMsg.FadeOut(1f, true);

            // Tutorial hand inactive
            tutorialHand.SetActive(false);

            // Coroutine
            StartCoroutine(TutorialComplete());

            // Start game
            PlayerPrefs.SetInt("forceTutorial", 0);
            // From here the game runs as normal play.
            tutorialStep = 0;
            // A normal trio is dealt.
            SpawnBlocks();
        }
    }

    /// <summary>
    /// Shows two closing messages in turn. Each waits until the previous tutorial text has gone
    /// inactive.
    /// </summary>
    private IEnumerator TutorialComplete()
    {
        // Message
        yield return new WaitWhile(() => tutorialMsg.gameObject.activeInHierarchy == true);
        // The first closing message is set.
        tutorialMsg.SetText(languageController.GetTutorialMsg(4));
        // It fades in over 1 second, then out over 2.5 seconds.
        tutorialMsg.FadeIn(1f);
        tutorialMsg.FadeOut(2.5f, true);
        // The text is made active to show the message.
        tutorialMsg.gameObject.SetActive(true);

        // Message
        yield return new WaitWhile(() => tutorialMsg.gameObject.activeInHierarchy == true);
        // The second closing message is set.
        tutorialMsg.SetText(languageController.GetTutorialMsg(5));
        // It fades in over 1 second, then out over 3.5 seconds.
        tutorialMsg.FadeIn(1f);
        tutorialMsg.FadeOut(3.5f, true);
        // The text is made active to show the message.
        tutorialMsg.gameObject.SetActive(true);
    }

    // Tutorial update
    public void TutorialUpdate()
    {
        // Outside the tutorial, this keeps running only while a tutorial message is still showing.
        if (tutorialStep == 0 && !tutorialMsg.gameObject.activeInHierarchy)
            return;
        
        // The hand animates only while it is visible.
        if (tutorialHand.activeInHierarchy)
        {
            // The hand travels from its slot toward the board as the timer goes from 0 to 1. Lerp
            // clamps, so it rests at the end until the timer wraps at 1.5.
            if (tutorialStep == 1)
                tutorialHand.transform.localPosition = new Vector3(Mathf.Lerp(-3.25f, 0f, tutorialHandMove), Mathf.Lerp(-6f, 1.5f, tutorialHandMove), tutorialHand.transform.localPosition.z);
            else if (tutorialStep == 2)
                tutorialHand.transform.localPosition = new Vector3(Mathf.Lerp(3.25f, -0.5f, tutorialHandMove), Mathf.Lerp(-6f, 2.5f, tutorialHandMove), tutorialHand.transform.localPosition.z);
            else if (tutorialStep == 3)
                tutorialHand.transform.localPosition = new Vector3(0f, Mathf.Lerp(-6f, 2f, tutorialHandMove), tutorialHand.transform.localPosition.z);

            // Scale for 12 step
            if (tutorialStep == 12)
            {
                // PingPong(2t + 1, 1) pulses the hand's scale between 0.8 and 1 about once a
                // second.
                tutorialHand.transform.localScale = new Vector3(Mathf.Lerp(0.8f, 1f, Mathf.PingPong((tutorialHandMove * 2f) + 1f, 1f)), Mathf.Lerp(0.8f, 1f, Mathf.PingPong((tutorialHandMove * 2f) + 1f, 1f)), 1f);
                // The pulse timer advances every frame.
                tutorialHandMove += Time.deltaTime;
            }
            else
            {
                // The timer advances every frame.
                tutorialHandMove += Time.deltaTime;
                // Wrapping at 1.5 repeats the hand's travel with a half-second rest at the end.
                if (tutorialHandMove >= 1.5f)
                    tutorialHandMove = 0f;
            }
        }

        // The step 4 timeline: at 1 second the message shows if it is not already showing, from
        // 2.5 seconds the pool outline blinks, and at 4 seconds step 5 begins.
        if (tutorialStep == 4)
        {
            // The timeline clock advances every frame.
            tutorialHandMove += Time.deltaTime;

            if (tutorialHandMove >= 2.5f)
            {
                // The expression runs between -0.5 and 1.5 with a period of about 0.67 seconds.
                // For example, at 2.5 seconds it gives 1.0.
                tutorialSpawnPool.color = new Color(1, 1, 1, Mathf.PingPong((tutorialHandMove - 2.5f) * 6 - 2.5f, 2f) - 0.5f);
                
                if (tutorialSound)
                {
                    // Two sounds are scheduled 0.375 and 1.125 seconds after the blink starts.
                    StartCoroutine(MusicController.musicController.PlaySoundsWithDelay(19, 0.375f));   // new blocks
                    StartCoroutine(MusicController.musicController.PlaySoundsWithDelay(19, 0.375f + 0.75f));   // new blocks
                    // The sounds are scheduled only once.
                    tutorialSound = false;
                }
            }

            if (tutorialHandMove >= 4)
            {
                // At 4 seconds the tutorial moves to step 5.
                tutorialStep++;
                TutorialStep();
            }
            else if (tutorialHandMove >= 1f && !tutorialMsg.gameObject.activeInHierarchy)
            {
                // The message is reset, given its text and faded in.
                tutorialMsg.SetDefault();
                tutorialMsg.SetText(languageController.GetTutorialMsg(1));
                tutorialMsg.FadeIn(1f);
                // The text is made active to show the message.
                tutorialMsg.gameObject.SetActive(true);
            }
        }
    }

    // Spawn concrete block
    public void SpawnConcreteBlock(int position, int rotation, ShapeType type, int mirrored = 1, bool randomBlock = true)
    {
        // Find block from array
        GameObject blockGO = blockPrefabs[0];
        // Uses the first prefab whose shape type matches, and instantiates it.
        for (int i = 0; i < blockPrefabs.Length; i++)
        {
            if (blockPrefabs[i].GetComponent<Blocks>().type == type)
            {
                // The matching prefab is instantiated.
                blockGO = Instantiate(blockPrefabs[i]);
                break;
            }
        }

        // Populate block
        spawnedShapes[position] = blockGO;

        // Parent to pool
        spawnedShapes[position].transform.parent = spawnedShapesPool;

        // Sprite
        if (randomBlock)
            spawnedShapes[position].GetComponent<Blocks>().SetSprite(GetBlockSpriteTutorial());
        else
            spawnedShapes[position].GetComponent<Blocks>().SetSprite(GetBlockSpriteTutorial(1));

        // Rotate pivot
        spawnedShapes[position].transform.RotateAround(spawnedShapes[position].GetComponent<Blocks>().pivot.position, Vector3.forward, 90 * rotation);

        // Mirrored scale
        spawnedShapes[position].GetComponent<Blocks>().mirroredScale = mirrored;

        // Rotate blocks
        for (int j = 0; j < spawnedShapes[position].GetComponent<Blocks>().blocks.Length; j++)
        {
            // scale and rotation
            spawnedShapes[position].GetComponent<Blocks>().blocks[j].transform.localScale = new Vector3(0.965f * spawnedShapes[position].GetComponent<Blocks>().mirroredScale, 0.965f, 1);
            // Each cell is rotated back by the shape's angle, with the sign flipped when mirrored,
            // the same as in SpawnBlocks.
            spawnedShapes[position].GetComponent<Blocks>().blocks[j].transform.eulerAngles -= new Vector3(0, 0, spawnedShapes[position].transform.eulerAngles.z * spawnedShapes[position].GetComponent<Blocks>().mirroredScale);
        }
        // The pivot is rotated back by the same angle.
        spawnedShapes[position].GetComponent<Blocks>().pivot.transform.eulerAngles -= new Vector3(0, 0, spawnedShapes[position].transform.eulerAngles.z);

        // Shape scale to 0.5, change position
        spawnedShapes[position].transform.localScale = new Vector3(0.5f * spawnedShapes[position].GetComponent<Blocks>().mirroredScale, 0.5f, 1);
        // The pivot is placed on the slot point, the same as in SpawnBlocks.
        spawnedShapes[position].transform.position = poolPositions[position].position + spawnedShapes[position].transform.position - spawnedShapes[position].GetComponent<Blocks>().pivot.position;
        // z = -0.5 is the depth waiting shapes sit at.
        spawnedShapes[position].transform.position = new Vector3(spawnedShapes[position].transform.position.x, spawnedShapes[position].transform.position.y, -0.5f);

        // Fade in
        for (int j = 0; j < spawnedShapes[position].GetComponent<Blocks>().blocks.Length; j++)
        {
            // Each cell fades in as the shape appears.
            spawnedShapes[position].GetComponent<Blocks>().blocks[j].GetComponent<Block>().FadeIn();
        }
    }

    // Spawn undo block
    public void SpawnUndoBlock(int x, int y, Sprite sprite, int rotation, ShapeType type, int mirrored)
    {
        // Find block from array
        GameObject blockGO = blockPrefabs[0];
        // Rebuilds the saved undo copy: first the prefab whose type matches.
        for (int i = 0; i < blockPrefabs.Length; i++)
        {
            if (blockPrefabs[i].GetComponent<Blocks>().type == type)
            {
                // The matching prefab is instantiated.
                blockGO = Instantiate(blockPrefabs[i]);
                break;
            }
        }

        // Populate block
        undoBlock = blockGO;

        // Parent to pool
        undoBlock.transform.parent = spawnedShapesPool;

        // Sprite
        undoBlock.GetComponent<Blocks>().SetSprite(sprite);

        // Rotate pivot
        undoBlock.transform.RotateAround(undoBlock.GetComponent<Blocks>().pivot.position, Vector3.forward, 90 * rotation);

        // Mirrored scale
        undoBlock.GetComponent<Blocks>().mirroredScale = mirrored;

        // Rotate blocks
        for (int j = 0; j < undoBlock.GetComponent<Blocks>().blocks.Length; j++)
        {
            // scale and rotation
            undoBlock.GetComponent<Blocks>().blocks[j].transform.localScale = new Vector3(0.965f * undoBlock.GetComponent<Blocks>().mirroredScale, 0.965f, 1);
            // Each cell is counter-rotated to stay upright, as in SpawnBlocks.
            undoBlock.GetComponent<Blocks>().blocks[j].transform.eulerAngles -= new Vector3(0, 0, undoBlock.transform.eulerAngles.z * undoBlock.GetComponent<Blocks>().mirroredScale);
        }
        // The pivot is rotated back by the same angle.
        undoBlock.GetComponent<Blocks>().pivot.transform.eulerAngles -= new Vector3(0, 0, undoBlock.transform.eulerAngles.z);

        // Shape scale to 1, change position
        undoBlock.transform.localScale = new Vector3(1f * undoBlock.GetComponent<Blocks>().mirroredScale, 1f, 1);
        // (x, y) is the saved local position, which sets the copy's pose on the board.
        undoBlock.transform.localPosition = new Vector3(x, y, -0.5f);

        // Full alpha
        for (int j = 0; j < undoBlock.GetComponent<Blocks>().blocks.Length; j++)
        {
            // The cells are set to full alpha so the shape is visible once Undo activates it.
            undoBlock.GetComponent<Blocks>().blocks[j].GetComponent<Block>().SetAlpha(1f);
        }

        // The copy stays hidden until Undo activates it.
        undoBlock.SetActive(false);
    }

    #region SAVE/LOAD
    // Save progress
    public void SaveProgress()
    {
        // Placed blocks on game map intoble array
        int index = 0;
        // Cell flags are stored column by column, at index x * areaSize + y, the same order
        // LoadProgress reads. Only occupancy is saved.
        savedBlocks = new int[areaSize * areaSize];
        // Same size and layout, for the cleared cells.
        savedBlocksUndo = new int[areaSize * areaSize];
        for (int i = 0; i < gameGridcol.Length; i++)
        {
            // Block list on column
            for (int j = 0; j < gameGridcol[i].row.Length; j++)
            {
                // 1 marks an occupied cell, 0 an empty one.
                if (gameGridcol[i].row[j])
                {
                    savedBlocks[index] = 1;
                }
                else
                    savedBlocks[index] = 0;

                // Advances in column-major order.
                index++;
            }
        }

        // Shape 1
        if (spawnedShapes[0])
        {
            // Shape position (0 - out of bord, 1 or 2 - pool)
            savedShape1 = new int[4];
            // Slot index, then rotation index from 0 to 3, then shape index, then mirror sign of
            // -1 or 1.
            savedShape1[0] = 0;
            // The angle is rounded to a whole degree, then mapped to a quarter-turn count.
            savedShape1[1] = GetRotationInt(Mathf.RoundToInt(spawnedShapes[0].transform.eulerAngles.z));
            savedShape1[2] = GetShapeTypeInt(spawnedShapes[0].GetComponent<Blocks>().type);
            savedShape1[3] = spawnedShapes[0].GetComponent<Blocks>().mirroredScale;
        }
        else
        {
            // A single -1 marks an empty slot.
            savedShape1 = new int[1];
            savedShape1[0] = -1;
        }
        
        // Shape 2
        if (spawnedShapes[1])
        {
            // Shape position (0 - out of bord, 1 or 2 - pool)
            savedShape2 = new int[4];
            // Slot 1's entry, in the same layout.
            savedShape2[0] = 1;
            savedShape2[1] = GetRotationInt(Mathf.RoundToInt(spawnedShapes[1].transform.eulerAngles.z));
            savedShape2[2] = GetShapeTypeInt(spawnedShapes[1].GetComponent<Blocks>().type);
            savedShape2[3] = spawnedShapes[1].GetComponent<Blocks>().mirroredScale;
        }
        else
        {
            // A single -1 marks an empty slot.
            savedShape2 = new int[1];
            savedShape2[0] = -1;
        }

        // Shape 3
        if (spawnedShapes[2])
        {
            // Shape position (0 - out of bord, 1 or 2 - pool)
            savedShape3 = new int[4];
            // Slot 2's entry, in the same layout.
            savedShape3[0] = 2;
            savedShape3[1] = GetRotationInt(Mathf.RoundToInt(spawnedShapes[2].transform.eulerAngles.z));
            savedShape3[2] = GetShapeTypeInt(spawnedShapes[2].GetComponent<Blocks>().type);
            savedShape3[3] = spawnedShapes[2].GetComponent<Blocks>().mirroredScale;
        }
        else
        {
            // A single -1 marks an empty slot.
            savedShape3 = new int[1];
            savedShape3[0] = -1;
        }


        // Undo removed blocks on game map intoble array
        for (int i = 0; i < savedBlocksUndo.Length; i++)
        {
            // Start with every cleared-cell flag at 0.
            savedBlocksUndo[i] = 0;
        }

        index = 0;
        for (int i = 0; i < undoRemovedBlocks.Count; i++)
        {
            // Block position on vertical border (x) and horizontal border (y)
            int checkX = Mathf.RoundToInt(undoRemovedBlocks[i].transform.position.x - undoPool.position.x);      // 0, 1, 2, 3, 4, 5, 6, 7, 8 or 9
            // The cleared block's world position minus undoPool's position gives its cell.
            int checkY = Mathf.RoundToInt(undoRemovedBlocks[i].transform.position.y - undoPool.position.y);      // 0, 1, 2, 3, 4, 5, 6, 7, 8 or 9

            // Block index
            index = (checkX * areaSize) + checkY;
            
            // Save index as number
            savedBlocksUndo[index] = 1;
        }

        // Undo block
        if (undoBlock)
        {
            // Undo shape position
            savedShapeUndo = new int[4];
            // Any value other than -1 marks that an undo copy exists; LoadProgress tests only
            // against -1.
            savedShapeUndo[0] = 4;
            // The copy's angle is stored as a quarter-turn count.
            savedShapeUndo[1] = GetRotationInt(Mathf.RoundToInt(undoBlock.transform.eulerAngles.z));
            // The copy's shape is stored as an index.
            savedShapeUndo[2] = GetShapeTypeInt(undoBlock.GetComponent<Blocks>().type);
            // The copy's mirror sign is stored.
            savedShapeUndo[3] = undoBlock.GetComponent<Blocks>().mirroredScale;

            // The copy's grid position and the slot it returns to.
            savedShapeUndoPosition = new int[3];
            // The copy's world x minus the grid origin gives its column.
            savedShapeUndoPosition[0] = Mathf.RoundToInt(undoBlock.transform.position.x - transform.localPosition.x);
            // The same subtraction on y gives its row.
            savedShapeUndoPosition[1] = Mathf.RoundToInt(undoBlock.transform.position.y - transform.localPosition.y);
            // The slot the copy returns to.
            savedShapeUndoPosition[2] = undoPosition;
        }
        else
        {
            // A single -1 marks that there is nothing to undo.
            savedShapeUndo = new int[1];
            savedShapeUndo[0] = -1;

            savedShapeUndoPosition = new int[1];
            savedShapeUndoPosition[0] = -1;
        }


        // Save values
        PlayerPrefsX.SetIntArray("savedBlocks", savedBlocks);
        PlayerPrefsX.SetIntArray("savedShape1", savedShape1);
        PlayerPrefsX.SetIntArray("savedShape2", savedShape2);
        PlayerPrefsX.SetIntArray("savedShape3", savedShape3);
        PlayerPrefsX.SetIntArray("savedBlocksUndo", savedBlocksUndo);
        PlayerPrefsX.SetIntArray("savedShapeUndo", savedShapeUndo);
        PlayerPrefsX.SetIntArray("savedShapeUndoPosition", savedShapeUndoPosition);
        PlayerPrefs.SetInt("savedScore", score);
        PlayerPrefs.SetInt("savedUndoScore", undoScore);
        PlayerPrefs.SetInt("savedUndoBestScore", undoBestScore);
        // The undo counter is saved, so an unlocked undo survives a restart.
        PlayerPrefs.SetInt("savedUndo", undoStacks);
    }

    // Load progress
    public void LoadProgress()
    {
        // Get saved values
        int[] savedGrid = PlayerPrefsX.GetIntArray("savedBlocks");
        int[] savedShape1 = PlayerPrefsX.GetIntArray("savedShape1");
        int[] savedShape2 = PlayerPrefsX.GetIntArray("savedShape2");
        int[] savedShape3 = PlayerPrefsX.GetIntArray("savedShape3");
        int[] savedUndoBlocks = PlayerPrefsX.GetIntArray("savedBlocksUndo");
        int[] savedShapeUndo = PlayerPrefsX.GetIntArray("savedShapeUndo");
        int[] savedShapeUndoPosition = PlayerPrefsX.GetIntArray("savedShapeUndoPosition");


        // Populate game grid
        int index = 0;
        // Walks the same column-major order SaveProgress used to write the cells.
        for (int x = 0; x < gameGridcol.Length; x++)
        {
            // Block list on column
            for (int y = 0; y < gameGridcol[x].row.Length; y++)
            {
                // Empty or block
                if (savedGrid[index] == 1)
                {
                    GameObject blockGO = Instantiate(blockPrefab, placedBlocksPool);
                    // Every restored board block takes the first sprite, since only occupancy is
                    // saved.
                    blockGO.GetComponent<Block>().SetDefaultSprite(GetBlockSpriteTutorial(0));

                    blockGO.transform.localScale = new Vector3(0.965f, 0.965f, 1);
                    // Local position in placedBlocksPool equals the grid cell.
                    blockGO.transform.localPosition = new Vector3(x, y, -0.5f);

                    // Registers the restored block in its grid cell.
                    gameGridcol[x].row[y] = blockGO.transform;

                    // Fade in
                    blockGO.GetComponent<Block>().FadeIn();
                }

                // Advances in column-major order.
                index++;
            }
        }


        // Values
        score = PlayerPrefs.GetInt("savedScore");
        undoScore = PlayerPrefs.GetInt("savedUndoScore");
        undoBestScore = PlayerPrefs.GetInt("savedUndoBestScore");
        // Redraws both labels.
        SetScore();

        // The saved undo counter is restored.
        undoStacks = PlayerPrefs.GetInt("savedUndo");
        undoStacksText.text = string.Empty + (10 - undoStacks);
        // A counter at 10 unlocks the button immediately, without the particle effect.
        if (undoStacks >= 10)
        {
            // The countdown text is hidden.
            undoStacksText.gameObject.SetActive(false);
            undoButton.interactable = true;
        }

        
        // Shape 1
        if (savedShape1[0] != -1)
        {
            // The first element is the slot. Saved shapes are respawned with random sprites,
            // because sprites are not saved.
            SpawnConcreteBlock(savedShape1[0], savedShape1[1], GetShapeFromInt(savedShape1[2]), savedShape1[3]);
        }

        // Shape 2
        if (savedShape2[0] != -1)
        {
            // Slot 2's shape is respawned the same way.
            SpawnConcreteBlock(savedShape2[0], savedShape2[1], GetShapeFromInt(savedShape2[2]), savedShape2[3]);
        }

        // Shape 3
        if (savedShape3[0] != -1)
        {
            // Slot 3's shape is respawned the same way.
            SpawnConcreteBlock(savedShape3[0], savedShape3[1], GetShapeFromInt(savedShape3[2]), savedShape3[3]);
        }


        // Undo removed blocks
        index = 0;
        // Cleared blocks are rebuilt hidden under undoPool at their grid cells. Undo and
        // SaveProgress read a cleared block's cell from its position relative to undoPool.
        for (int x = 0; x < gameGridcol.Length; x++)
        {
            // Block list on column
            for (int y = 0; y < gameGridcol[x].row.Length; y++)
            {
                // Empty or block
                if (savedUndoBlocks[index] == 1)
                {
                    GameObject blockGO = Instantiate(blockPrefab, placedBlocksPool);
                    // The block takes the first sprite, the same as the restored board blocks.
                    blockGO.GetComponent<Block>().SetDefaultSprite(GetBlockSpriteTutorial(0));
                    // Reparenting keeps the world position, so the local position is set after
                    // this call to get grid coordinates relative to undoPool.
                    blockGO.transform.SetParent(undoPool);

                    blockGO.transform.localScale = new Vector3(0.965f, 0.965f, 1);
                    // Local position in undoPool equals the cleared cell.
                    blockGO.transform.localPosition = new Vector3(x, y, -0.5f);

                    // The block stays hidden until Undo reactivates it.
                    blockGO.SetActive(false);
                    // It joins the cleared list that Undo restores.
                    undoRemovedBlocks.Add(blockGO);
                }
                // Advances in column-major order.
                index++;
            }
        }

        // Undo block
        if (savedShapeUndo[0] != -1)
        {
            // One sprite is shared by the undo copy and the board cells it covers, so the cells
            // Undo will remove look like the shape returning to the slot.
            Sprite sprite = GetBlockSpriteTutorial(1);

            // Rebuilds the undo copy from its saved position, rotation, type and mirror sign.
            SpawnUndoBlock(savedShapeUndoPosition[0], savedShapeUndoPosition[1], sprite, savedShapeUndo[1], GetShapeFromInt(savedShapeUndo[2]), savedShapeUndo[3]);
            // The slot the copy returns to is restored.
            undoPosition = savedShapeUndoPosition[2];

            for (int i = 0; i < undoBlock.GetComponent<Blocks>().blocks.Length; i++)
            {
                // Cells are set to board size before their positions are read.
                undoBlock.GetComponent<Blocks>().blocks[i].transform.localScale = new Vector3(0.965f * undoBlock.GetComponent<Blocks>().mirroredScale, 0.965f, 1);
                // The copy's cell position minus the grid origin gives the column.
                int columnPosX = Mathf.RoundToInt(undoBlock.GetComponent<Blocks>().blocks[i].transform.position.x - transform.localPosition.x);
                // The same subtraction on y gives the row.
                int rowPosY = Mathf.RoundToInt(undoBlock.GetComponent<Blocks>().blocks[i].transform.position.y - transform.localPosition.y);
                // Board cells under the undo copy take its sprite.
                if (gameGridcol[columnPosX].row[rowPosY])
                    gameGridcol[columnPosX].row[rowPosY].GetComponent<Block>().SetDefaultSprite(sprite);
            }
        }
    }

    // Get angle rotation int value (for save progress)
    public int GetRotationInt(int angle)
    {
        // 0, 90, 180, 270
        if (angle == 0)
            return 0;
        else if (angle == 90)
            return 1;
        else if (angle == 180)
            return 2;
        else if (angle == 270)
            return 3;
        else
            return 0;
    }
    #endregion

    // Block hover
    public void DragBlock(LeanFinger finger)
    {
        if (currentSelectedBlock && blockFinger != null)
        {
            // The finger's screen position is turned into a world point.
            Vector3 screenPosition = Camera.main.ScreenToWorldPoint(finger.ScreenPosition);
            // The shape is placed so that its pivot sits 3 units above the finger, which leaves
            // the shape visible above the touch point.
            currentSelectedBlock.transform.position = new Vector3(screenPosition.x, screenPosition.y + 3f, currentSelectedBlock.transform.localPosition.z) + new Vector3(currentSelectedBlock.transform.position.x - currentSelectedBlock.GetComponent<Blocks>().pivot.position.x, currentSelectedBlock.transform.position.y - currentSelectedBlock.GetComponent<Blocks>().pivot.position.y, 0f);

            // The ghost and line highlights are refreshed every frame of the drag.
            Hover();
        }
    }

    // Is block selected?
    public bool IsBlockSelected()
    {
        // Uses Unity's object-to-bool conversion, so a destroyed shape also reads as false.
        return currentSelectedBlock;
    }

    // Get is game over
    public bool GetGameOver()
    {
        return isGameOver;
    }

    // Get shape type int
    public int GetShapeTypeInt(ShapeType type)
    {
        // The save index for each shape type. GetShapeFromInt holds the reverse table, and both
        // must change together for saved games to load the same shapes. Unknown types map to 0.
        switch (type)
        {
            case ShapeType.I1:
                return 0;
            case ShapeType.I2:
                return 1;
            case ShapeType.I3:
                return 2;
            case ShapeType.I4:
                return 3;
            case ShapeType.I5:
                return 4;
            case ShapeType.L22:
                return 5;
            case ShapeType.L32:
                return 6;
            case ShapeType.L33:
                return 7;
            case ShapeType.O22:
                return 8;
            case ShapeType.O33:
                return 9;
            case ShapeType.T:
                return 10;
            case ShapeType.X:
                return 11;
            case ShapeType.Z:
                return 12;
            default:
                return 0;
        }
    }

    // Get shape type from int
    public ShapeType GetShapeFromInt(int num)
    {
        // The reverse of GetShapeTypeInt, used when loading. Unknown numbers give I1.
        switch (num)
        {
            case 0:
                return ShapeType.I1;
            case 1:
                return ShapeType.I2;
            case 2:
                return ShapeType.I3;
            case 3:
                return ShapeType.I4;
            case 4:
                return ShapeType.I5;
            case 5:
                return ShapeType.L22;
            case 6:
                return ShapeType.L32;
            case 7:
                return ShapeType.L33;
            case 8:
                return ShapeType.O22;
            case 9:
                return ShapeType.O33;
            case 10:
                return ShapeType.T;
            case 11:
                return ShapeType.X;
            case 12:
                return ShapeType.Z;
            default:
                return ShapeType.I1;
        }
    }

    /// <summary>
    /// Set by Start after the lists are created, so they are built only once.
    /// </summary>
    bool inited = false;
}
