/*
 * Runs a tennis match. Init spawns the player and, outside the tutorial, the bot from the same
 * prefab, applies saved ball, body and racket skins, and hooks their callbacks here. Each round
 * moves through playState: Activate starts a serve, and the ball's racket, wall, floor and lose
 * area events update lastRacketPlayer and the state. CheckPoint then scores, stops both sides and,
 * through PauseBetweenRounds, repositions them. isWonLastInning links these steps, deciding both
 * who scores and who serves next. Init has to run before any ball or start callback arrives.
 */
using System.Collections;
using UnityEngine;
public class MainController : MonoBehaviour
{
    [Header("Points for bots: ")]
    public Transform startPoint;
    public Transform[] idlePoints;
    private Vector3 tempPosition;
    [Header("Objects prefabs: ")]
    public Transform FemaleBot;
    public Transform MaleBot;
    public Transform BallPrefab;
    [Header("Tennis player racket:")]
    public TennisPlayer lastRacketPlayer;
    private TennisPlayer playerTennisComponent;
    private TennisPlayer botTennisComponent;
    private Rigidbody ballBody;
    private BallController currentBallController;
    [Header("State:")]
    public RoundState playState;
    [Header("Controllers:")]
    public PlayerController playerController;
    public BotController botController;
    public GameInterface gameInterface;
    private int ballSkin;
    private int playerSkin;
    private bool isTutorial;
    private int playerPoints;
    private int enemyPoints;
    /// <summary>
    /// True when the player took the last point. The player serves first, and the winner of each
    /// point serves next.
    /// </summary>
    private bool isWonLastInning = true;
    /// <summary>
    /// Reward for a win, replaced in Init by difficulty: 150, 250 or 400.
    /// </summary>
    private int wonMoney = 150;

    private void Awake()
    {
        playState = RoundState.PREPARE;
    }

    public void SetState(RoundState state)
    {
        playState = state;
    }

    public void Init(bool isMale, GameDifficulty difficulty, bool tutorial)
    {
        // Проверка сохранения
        isTutorial = tutorial;
        var hasSave = SaveManager.Instance && SaveManager.Instance.saveCell;
        if (BallPrefab)
        {
            if (hasSave)
            {
                var len = SaveManager.Instance.saveCell.balls.Length;
                // The ball skin is the index of the first Used entry and stays 0 when none is
                // found.
                for (int i = 0; i < len; i++)
                {
                    var data = SaveManager.Instance.saveCell.balls[i];
                    if (data!= null && data.state == RacketData.State.Used)
                    {
                        ballSkin = i;
                        break;
                    }
                }
            }
        }
        switch (difficulty)
        {
            case GameDifficulty.TRAINING:
                wonMoney = 150;
                break;
            case GameDifficulty.AVERAGE:
                wonMoney = 250;
                break;
            case GameDifficulty.UNBEATABLE:
                wonMoney = 400;
                break;
        }
        if (FemaleBot && MaleBot)
        {
            var player = Instantiate<Transform>(!isMale ? FemaleBot : MaleBot, startPoint.position, startPoint.localRotation);
            // Gender code matched against save entries: 0 for male, 1 for female.
            var i = isMale ? 0 : 1;
            if (playerController && player != null)
            {
                player.tag = "Player";
                playerController.SetDifficulty(difficulty);
                playerController.playerTransform = player;
                playerController.playerAnimator = player.GetComponent<Animator>();
                playerController.playerBody = player.GetComponent<Rigidbody>();
                // Pausing the menu is forwarded to the player controller's SetLocked.
                if (MenuManager.Instance) MenuManager.Instance.pauseAction += playerController.SetLocked;
                var tennisPlayerCurrent = player.GetComponent<TennisPlayer>();
                if (tennisPlayerCurrent != null)
                {
                    tennisPlayerCurrent.isGameScene = true;
                    tennisPlayerCurrent.SetMarkerColor(new Color32(21, 220, 31, 255));
                    tennisPlayerCurrent.SetSpriteMarker(Color.green);
                    tennisPlayerCurrent.SetTextMesh(true);
                    playerTennisComponent = tennisPlayerCurrent;
                    playerController.tennisCtrl = tennisPlayerCurrent;
                    // Balls created by either racket are routed to SetBall.
                    playerTennisComponent.setBallAction += SetBall;
                    if (playerTennisComponent.playerCustomize)
                    {
                        if (hasSave)
                        {
                            var LEN = SaveManager.Instance.saveCell.skins.Length;
                            var male = 0;
                            var female = 0;
                            // The skin number is the entry's position among earlier non-null
                            // entries of its group, where gender 0 is one group and any other
                            // gender the other. Example: entries male, female, male (Used) give a
                            // male player skin 1.
                            for (int k = 0; k < LEN; k++)
                            {
                                var data = SaveManager.Instance.saveCell.skins[k];
                                if (data != null && data.gender == i && data.state == RacketData.State.Used)
                                {
                                    playerSkin = !isMale ? female : male;
                                    break;
                                }
                                if (data == null) continue;
                                if (data.gender == 0) male++;
                                else female++;
                            }
                        }
                        playerTennisComponent.playerCustomize.SetMaterialByNumber(playerSkin);
                    }
                    if (playerTennisComponent.racketCustomize)
                    {
                        int racketSkin = 0;
                        if (hasSave)
                        {
                            var LEN = SaveManager.Instance.saveCell.rackets.Length;
                            // The racket skin is the first Used index, or 0 when none is found.
                            for (int k = 0; k < LEN; k++)
                            {
                                var data = SaveManager.Instance.saveCell.rackets[k];
                                if (data != null && data.state == RacketData.State.Used)
                                {
                                    racketSkin = k;
                                    break;
                                }
                            }
                        }
                        playerTennisComponent.racketCustomize.SetMaterialByNumber(racketSkin);
                    }
                    if (BallPrefab) playerTennisComponent.SetBallPrefab(BallPrefab, ballSkin);
                    playerTennisComponent.SetPlayerActive(true);
                }
            }
            if (!isTutorial)
            {
                // The bot starts at one random idle point.
                var point = idlePoints.Length > 0 ? idlePoints.RandomItem() : null;
                var enemy = Instantiate<Transform>(!isMale ? FemaleBot : MaleBot, point.position, point.localRotation);

                if (botController && enemy != null)
                {
                    enemy.tag = "Enemy";
                    botController.botTransform = enemy;
                    botController.SetDifficulty(difficulty);
                    botController.botBody = enemy.GetComponent<Rigidbody>();
                    botController.botAnimator = enemy.GetComponent<Animator>();
                    var tennisPlayerBot = enemy.GetComponent<TennisPlayer>();
                    if (tennisPlayerBot != null)
                    {
                        tennisPlayerBot.isGameScene = true;
                        botController.tennisCtrl = tennisPlayerBot;
                        if (botController.tennisCtrl.DownTrigger && botController.tennisCtrl.UpTrigger)
                            botController.downTriggerHeight = botController.tennisCtrl.DownTrigger.size.y + botController.tennisCtrl.UpTrigger.size.y * 0.5f;
                        else botController.downTriggerHeight = 1.5f;
                        tennisPlayerBot.SetMarkerColor(new Color32(31, 184, 65, 255));
                        tennisPlayerBot.SetSpriteMarker(Color.red);
                        tennisPlayerBot.SetTextMesh(false);
                        botTennisComponent = tennisPlayerBot;
                        botTennisComponent.setBallAction += SetBall;
                        botTennisComponent.SetPlayerCustomize(playerSkin > 0 ? 0 : 1);
                        botTennisComponent.SetRacketCustomize(-1);
                        if (BallPrefab) botTennisComponent.SetBallPrefab(BallPrefab, ballSkin);
                        // The bot's marker starts off because the player serves first.
                        botTennisComponent.SetPlayerActive(false);
                    }
                }
            }
        }

        // Game params settings
        playState = RoundState.PREPARE;
        if (gameInterface)
        {
            gameInterface.SetTutorial(isTutorial);
            gameInterface.SetPlayerButtonsActive(false);
            gameInterface.SetEventText("Tap to screen for start", 3f);
        }
        // Both controllers call Activate when their serve ends; outside PREPARE and END_ROUND the
        // call does nothing.
        if (playerController != null) playerController.startGameAction += Activate;
        if (botController != null && !isTutorial) botController.startGameAction += Activate;
        // Clearing the handler before adding WinGame leaves exactly one subscriber.
        pP2583SFohN6232dqF1857OlUA.OnWinLevel = null;
        pP2583SFohN6232dqF1857OlUA.OnWinLevel += WinGame;
    }

    private void SetBall(Rigidbody ball)
    {
        // The previous ball is destroyed first, so only one ball is tracked at a time.
        if (ballBody) Destroy(ballBody.gameObject);
        ballBody = ball;
        var bCtrl = ballBody.GetComponent<BallController>();
        if (bCtrl != null)
        {
            currentBallController = bCtrl;
            currentBallController.enterLoseAreaAction += CheckLoseArea;
            currentBallController.floorCollisionAction += CheckFloorCollision;
            currentBallController.racketCollisionAction += RacketCollision;
            currentBallController.wallCollisionAction += ChangeTennisPlayer;
            var customize = currentBallController.GetComponent<CustomizeMaterial>();
            if (customize) customize.SetMaterialByNumber(ballSkin);
            var customObjs = currentBallController.GetComponent<CustomizeObjects>();
            if (customObjs) customObjs.SetMaterialByNumber(ballSkin);
            // The bot only tracks the ball outside the tutorial.
            if (botController && !isTutorial) botController.SetBall(currentBallController);
        }
        
        if (gameInterface)
        {
            // The server gets full buttons. When the bot serves, the player only gets move
            // buttons.
            if (isWonLastInning) gameInterface.SetPlayerButtonsActive(true);
            else gameInterface.SetMoveButtons(true);
        }
    }

    private void ChangeTennisPlayer()
    {
        // On a wall hit, the last-touch role passes to the other side only while it still matches
        // the side the state expects, so repeated wall hits in one state flip it once.
        if (playState == RoundState.GAME_PLAYER && lastRacketPlayer == playerTennisComponent)
        {
            lastRacketPlayer = botTennisComponent;
        }
        else if (playState == RoundState.GAME_BOT && lastRacketPlayer == botTennisComponent)
        {
            lastRacketPlayer = playerTennisComponent;
        }
    }

    /// <summary>
    /// Переход раунда с подачи в игру
    /// </summary>
    /// <param name="tennisPlayer"></param>
    private void RacketCollision(TennisPlayer tennisPlayer)
    {
        // The first racket contact turns a serve into a rally. Outside the tutorial, a player hit
        // gives GAME_BOT: the player steps 2 units away from the bot on x, the punch buttons go
        // off, and the bot returns to the start x and starts tracking. A bot hit gives GAME_PLAYER
        // with the roles swapped.
        if (playState == RoundState.INNING) playState = RoundState.GAME_PLAYER;
        lastRacketPlayer = tennisPlayer;
        if (!isTutorial)
        {
            if (lastRacketPlayer == playerTennisComponent)
            {
                playState = RoundState.GAME_BOT;
                if (playerController.playerTransform.position.x > botController.botTransform.position.x)
                {
                    playerController.MoveOnPoint(playerController.playerTransform.position.x + 2f, false);
                }
                else
                {
                    playerController.MoveOnPoint(playerController.playerTransform.position.x - 2f, false);
                }
                gameInterface.SetPunchButtons(false);
                // IDLE is set before the move, so the move records a previous state other than
                // DEACTIVATE and the bot ends idle and able to swing.
                botController.SetState(PlayerState.IDLE);
                botController.MoveOnPoint(startPoint.position.x, 5f);
                botController.SetBallChecking(true);
                SetMarkers(false, true);
            }
            else
            {
                playState = RoundState.GAME_PLAYER;
                if (playerController.playerTransform.position.x > botController.botTransform.position.x)
                {
                    botController.MoveOnPoint(botController.botTransform.position.x - 2f, 5f);
                }
                else
                {
                    botController.MoveOnPoint(botController.botTransform.position.x + 2f, 5f);
                }
                // Deactivating after the move starts, and again in SetBallChecking(false), makes
                // the move finish in DEACTIVATE.
                botController.SetState(PlayerState.DEACTIVATE);
                playerController.MoveOnPoint(startPoint.position.x, true);
                botController.SetBallChecking(false);
                gameInterface.SetPunchButtons(true);
                SetMarkers(true, false);
            }
        }
    }

    /// <summary>
    /// Выигрышь раунда (мяч приземлился на площадку)
    /// </summary>
    /// <param name="collisions"></param>
    private void CheckFloorCollision(int collisions)
    {
        if (isTutorial)
        {
            // In the tutorial, a serve with at most one bounce or a rally ball with two bounces
            // always scores for the player.
            if ((playState == RoundState.INNING && collisions <= 1) || ((playState == RoundState.GAME_BOT || playState == RoundState.GAME_PLAYER) && collisions >= 2))
            {
                isWonLastInning = true;
                CheckPoint();
            }
        }
        else
        {
            if (playState == RoundState.INNING && collisions <= 1)
            {
                // While still INNING, lastRacketPlayer is the server, so a serve landing with at
                // most one bounce scores for the receiver. If the bot served, the player gets the
                // point.
                isWonLastInning = (lastRacketPlayer  != playerTennisComponent) && lastRacketPlayer  != null;
                CheckPoint();
            }
            else if (playState == RoundState.GAME_BOT || playState == RoundState.GAME_PLAYER)
            {
                if (collisions >= 2)
                {
                    // A second bounce scores for whoever hit last. GAME_BOT means the player hit
                    // last, so the player scores.
                    isWonLastInning = playState == RoundState.GAME_BOT;
                    CheckPoint();
                }
            }
        }
    }

    private void CheckLoseArea()
    {
        if (isTutorial) isWonLastInning = true;
        else isWonLastInning = playState == RoundState.GAME_BOT;
        CheckPoint();
    }

    private void WinGame()
    {
        // Forces a player win: 12-0 before scoring, so CheckPoint ends at 13-0 or 12-1, both past
        // 11.
        playerPoints = 12;
        enemyPoints = 0;
        CheckPoint();
    }

    private void CheckPoint()
    {
        // Stops and disables both sides, adds the point, and at 11 ends the game, paying wonMoney
        // only to a winning player. The ball is destroyed and the markers hidden either way, and
        // the next round is set up after 2 s.
        playState = RoundState.END_ROUND;
        // Остановка игроков
        if (playerController)
        {
            playerController.StopRound();
            playerController.enabled = false;
        }
        if (botController && !isTutorial)
        {
            botController.StopRound();
            botController.enabled = false;
        }
        // Подстчет очков (если не туториал)
        if (!isTutorial)
        {
            if (isWonLastInning) playerPoints += 1;
            else enemyPoints += 1;
        }
        // No two-point lead is needed: the first side to 11 wins, and both sides are checked after
        // every point.
        bool winPlayer = playerPoints >= 11;
        bool winEnemy = enemyPoints >= 11;
        if (gameInterface)
        {
            gameInterface.SetPoints(playerPoints, enemyPoints);
            gameInterface.SetPlayerButtonsActive(false);
            if (!isTutorial)
            {
                if (winPlayer || winEnemy)
                {
                    if (PrefsController.Instance) 
                    {
                        if (!PrefsController.Instance.isTutorial)
                        {
                            if (dRHlUAXwE3629rfC6018D414NptVFz.Instance) dRHlUAXwE3629rfC6018D414NptVFz.Instance.Show(winPlayer ? "win" : "lose");
                        }
                    }
                    
                    bool hasController = MoneyController.Instance;
                    // END_GAME stops Activate from starting another serve, although
                    // PauseBetweenRounds still repositions the players.
                    playState = RoundState.END_GAME;
                    if (MenuManager.Instance) MenuManager.Instance.SetMenuState(MenuState.WinLose);
                    // A loss adds 0.
                    if (hasController) MoneyController.Instance.AddMoney(winPlayer ? wonMoney : 0);
                    if (gameInterface.LosePanel) gameInterface.LosePanel.SetLosePanel(winPlayer, hasController ? MoneyController.Instance.Money : 0, winPlayer ? wonMoney : 0);
                }
                else gameInterface.SetEventText(isWonLastInning ? "You've scored a point" : "Enemy has scored a point", 2f);
            }
        }
        if (ballBody) Destroy(ballBody.gameObject);
        SetMarkers(false, false);
        StartCoroutine(PauseBetweenRounds(2f));
    }

    private void SetMarkers(bool playerMarker, bool enemyMarker)
    {
        if (playerTennisComponent) playerTennisComponent.SetPlayerActive(playerMarker);
        if (botTennisComponent) botTennisComponent.SetPlayerActive(enemyMarker);
    }

    private IEnumerator PauseBetweenRounds(float pauseTime)
    {
        // After the pause, the side that won the point goes to startPoint to serve, the other goes
        // to one random idle point, and the server's marker lights up.
        yield return new WaitForSeconds(pauseTime);
        
        var randomPoint = idlePoints.RandomItem();
        SetMarkers(isWonLastInning, !isWonLastInning);
        
        if (playerController)
        {
            playerController.isStarted = false;
            playerController.playerTransform.position = !isWonLastInning ? randomPoint.position : startPoint.position;
            playerController.playerTransform.localRotation = !isWonLastInning ? randomPoint.localRotation : startPoint.localRotation;
            playerController.enabled = true;
            // Zeroing velocity keeps any leftover motion from carrying into the new round.
            playerController.playerBody.velocity = Vector3.zero;
        }
        
        if (botController && !isTutorial)
        {
            botController.botTransform.position = isWonLastInning ? randomPoint.position : startPoint.position;
            botController.botTransform.localRotation = isWonLastInning ? randomPoint.localRotation : startPoint.localRotation;
            botController.enabled = true;
            // The bot's velocity is zeroed for the same reason.
            botController.botBody.velocity = Vector3.zero;
        }

        if (gameInterface)
        {
            gameInterface.SetEventText("Tap to screen for start", 2f);
        }
    }

    private void Activate()
    {
        // Starts a serve only from PREPARE or END_ROUND. The winner of the last point serves and
        // becomes lastRacketPlayer.
        if (playState == RoundState.PREPARE || playState == RoundState.END_ROUND)
        {
            lastRacketPlayer = null;
            playState = RoundState.INNING;
            if (isWonLastInning)
            {
                lastRacketPlayer = playerTennisComponent;                
                if (playerController)
                {
                    playerController.ThrowBall();
                }
            }
            else 
            { 
                lastRacketPlayer = botTennisComponent;
                if (botController)
                {
                    botController.ThrowBall();
                }
            }
        }
    }
}
