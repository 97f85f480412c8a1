/*
 * Drives the example Game through its text commands and checks named parts of the status line,
 * sometimes also reading objects straight from the scene; the last test runs the FSM alone with a
 * logging state. xUnit builds a new instance for each test, so the constructor resets two static
 * GameManager values and makes a fresh Game, whose constructor empties the shared scene. Play
 * feeds lines in order and keeps only the last status, and Part pulls one field out of it.
 */
using System.Collections.Generic;
using System.Linq;
using Dalmevan;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// One class, so that the tests, which share the game's static state, run one after another.
public class GameTests
{
    private readonly Game m_game;

    public GameTests()
    {
        // These values are static, so without being set here they would carry over from an earlier
        // test.
        GameManager.PegDamage = 0.1f;
        GameManager.SpinnerSpeed = 0.5f;
        m_game = new Game();
    }

    private string Play(params string[] lines)
    {
        string status = null;
        foreach (string line in lines)
        {
            status = m_game.Play(line);
        }
        return status;
    }

    private static string Part(string status, string name)
    {
        // For example, "time 00:20" gives "00:20"; Single throws when no field or several fields
        // start with the name.
        return status.Split(" | ").Single(part => part.StartsWith(name + " ")).Substring(name.Length + 1);
    }

    [Fact]
    public void StartShowsScoreTimerBallAndBallButton()
    {
        Assert.Matches(@"^score 10 \| time 00:10 \| balls 0,20 \| pegs 3 \| spin -?45 \| bg 0.00,0.00,0.00 \| light 1.00,1.00,1.00 \| buttons Ball: 10$", Play(""));
        // Error lines run no frame, so one more frame after them takes the timer from 00:10 to
        // 00:20; press 1 fails because only the Ball button is active, and ball 0 x 1 fails
        // because x is not a number.
        Assert.Equal("error: jump", Play("jump"));
        Assert.Equal("error: press 1", Play("press 1"));
        Assert.Equal("error: ball 0 x 1", Play("ball 0 x 1"));
        Assert.Equal("00:20", Part(Play("frame"), "time"));
    }

    [Fact]
    public void TimerShowsSecondsAndHundredths()
    {
        // Twelve frames of 0.1 s from a fresh game make 1.2 s.
        Assert.Equal("01:20", Part(Play("frame 12"), "time"));
    }

    [Fact]
    public void KeySAddsTen()
    {
        Assert.Equal("20", Part(Play("", "key S"), "score"));
        Assert.Equal("20", Part(Play("key A"), "score"));
    }

    [Fact]
    public void PegAndSpinnerBouncesCountButWallsAndBallsDoNot()
    {
        // After a second ball is bought, ball 0 touches the middle peg, the spinner, a wall and
        // the new ball at the start position (0, 20); the next two lines drop it into the active
        // zone.
        Play("", "press 0", "ball 0 0 10", "ball 0 0 0", "ball 0 -40 0", "ball 0 0 20");
        Assert.Equal(0.7f, Object.FindObjectsOfType<Ball>()[0].GetComponent<AudioSource>().pitch, 4);
        Assert.Equal("3", Part(Play("ball 0 0 -30"), "score"));
        Assert.Equal("4", Part(Play("ball 0 0 -30"), "score"));
    }

    [Fact]
    public void ClickLowOnABallCollectsIt()
    {
        Play("", "ball 0 -30 -20");
        Ball ball = Object.FindObjectsOfType<Ball>().Single();
        ball.Rigidbody.velocity = new Vector2(3, -3);
        Assert.Equal("10", Part(Play("click -30 -20"), "score"));
        Play("ball 0 -30 -28");
        Assert.Equal("10", Part(Play("click -10 -28"), "score"));
        string status = Play("click -30 -28");
        Assert.Equal("11", Part(status, "score"));
        Assert.Equal("0,20", Part(status, "balls"));
        Assert.Equal(0f, ball.Rigidbody.velocity.y);
    }

    [Fact]
    public void ButtonsUnlockOnceOnTotalScore()
    {
        Assert.Equal("Ball: 10, Peg: 5", Part(Play("", "key S"), "buttons"));
        Assert.Equal("Peg: 5, Paddle: 20, Peg Health: 15, Spinner Speed: 15", Part(Play("press 0", "key S"), "buttons"));
    }

    [Fact]
    public void BuyingBallsAndPlacingPegs()
    {
        string status = Play("", "press 0");
        Assert.Equal("0,20 0,20", Part(status, "balls"));
        Assert.Equal("", Part(status, "buttons"));
        Assert.Equal("4", Part(Play("key S", "key S", "press 0"), "pegs"));
        Assert.Equal("15", Part(Play("press 1", "press 0"), "score"));
        Peg peg = Object.FindObjectsOfType<Peg>().Last();
        Play("click 50 0");
        // The bought peg is expected to follow a click to (50, 0) with its collider off, then rest
        // at y 6 with its collider on after a click at (5, 6) and a move.
        Assert.Equal(50f, peg.transform.position.x);
        Assert.False(peg.GetComponent<Collider2D>().enabled);
        Play("click 5 6", "move 7 7");
        Assert.Equal(6f, peg.transform.position.y);
        Assert.True(peg.GetComponent<Collider2D>().enabled);
    }

    [Fact]
    public void UpgradesTakeEffectAndTheirButtonsGo()
    {
        Play("", "key S", "key S", "key S", "key S", "key S", "key S", "key S", "press 3", "press 3", "press 3", "press 3");
        string status = Play("ball 0 -10 10", "ball 0 -10 10", "ball 0 -10 10", "ball 0 -10 10");
        Assert.Equal("3", Part(status, "pegs"));
        Assert.Matches("^-?99$", Part(status, "spin"));
        Assert.Equal("Ball: 10, Peg: 5, Paddle: 20", Part(status, "buttons"));
        Assert.Equal("0,20", Part(Play("ball 0 20 -30"), "balls"));
        Assert.Equal("0,20", Part(Play("ball 0 0 -15"), "balls"));
    }

    [Fact]
    public void PegsThinWithEachHitAndGo()
    {
        Play("", "ball 0 -10 10", "ball 0 -10 10", "ball 0 -10 10");
        Peg peg = Object.FindObjectsOfType<Peg>()[0];
        // (-10, 10) is the left peg, and the expected 0.2 is the 0.5 thickness from Program less
        // three steps of the 0.1 PegDamage set above.
        Assert.Equal(0.2f, peg.GetComponent<Renderer>().material.GetFloat(Shader.PropertyToID("_Thickness")), 4);
        Assert.Equal(0.2f, peg.GetComponent<CircleCollider2D>().radius, 4);
        Assert.Equal("2", Part(Play("ball 0 -10 10"), "pegs"));
    }

    [Fact]
    public void ColoursBlendFromOneLevelToTheNext()
    {
        // The expected colours lie halfway between consecutive levels: black/white to red/cyan,
        // then red/cyan to blue/yellow, then blue/yellow back to black/white.
        Assert.Contains("bg 0.50,0.00,0.00 | light 0.50,1.00,1.00", Play("frame 30"));
        Assert.Contains("bg 0.50,0.00,0.50 | light 0.50,1.00,0.50", Play("frame 20"));
        Assert.Contains("bg 0.00,0.00,0.50 | light 1.00,1.00,0.50", Play("frame 20"));
    }

    /// <summary>
    /// Each Enter, Execute and Exit call is logged with its name, so the test can check their
    /// order.
    /// </summary>
    private class Step : State<List<string>>
    {
        private readonly string m_name;

        public Step(string name)
        {
            m_name = name;
        }

        public override void Enter(List<string> log) => log.Add("enter " + m_name);
        public override void Execute(List<string> log) => log.Add("execute " + m_name);
        public override void Exit(List<string> log) => log.Add("exit " + m_name);
    }

    [Fact]
    public void FsmMovesToTheNextStateWhenItsConditionHolds()
    {
        List<string> log = new List<string>();
        Step first = new Step("a"), second = new Step("b");
        bool go = false;
        first.AddTransition(new Transition<List<string>>(second, () => go));
        FSM<List<string>> fsm = new FSM<List<string>>(log);
        fsm.Initialise(first);
        fsm.Update();
        go = true;
        fsm.Update();
        // The first Update is expected to enter and execute a; once the condition is true, one
        // Update exits a, enters b and executes b.
        Assert.Equal(new[] { "enter a", "execute a", "exit a", "enter b", "execute b" }, log);
    }
}
