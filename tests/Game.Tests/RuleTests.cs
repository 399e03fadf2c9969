/*
 * Checks the lower layers one at a time. Probe states record their entries, exits and swipes into
 * a shared list, so a StateGroup's transitions or a minimal AppFSMBase's swipe recognition can be
 * read back in order. Board, Cell and At build a GameAreaHandler without the rest of the game and
 * address it by cell. The music and enemy tests start the full game and then set values directly.
 */
using System.Collections.Generic;
using System.Linq;
using AppFSM;
using UnityEngine;
using Xunit;

// The rules that the game rests on: the state stack, swipe recognition, the board, the music fade.
public class RuleTests
{
    /// <summary>
    /// Records its entry, its exit and any swipe direction into the list it is given, and consumes
    /// every input event by returning true.
    /// </summary>
    private class Probe : State
    {
        private readonly List<string> log;
        public readonly List<InputEvent> input = new List<InputEvent>();
        public Probe(string name, List<string> log) : base(name) { this.log = log; }
        public override void OnEntry() { log.Add("enter " + name); }
        public override void OnExit() { log.Add("exit " + name); }
        public override bool OnConsumeInput(InputEvent e)
        {
            SwipeEvent s = e as SwipeEvent;
            if (s != null) log.Add("swipe " + s.direction);
            return true;
        }
    }

    [Fact]
    public void StateGroupCallsReturnsAndTailCallsInQueueOrder()
    {
        List<string> log = new List<string>();
        StateGroup root = new StateGroup("root");
        StateGroup group = new StateGroup("group");
        Probe a = new Probe("A", log), b = new Probe("B", log), c = new Probe("C", log);
        group.AddState(a);
        group.AddState(b);
        group.AddState(c);
        root.AddState(group);
        // Entering the root and running transitions twice enters only A, the first state added;
        // nothing more happens without a queued transition.
        root.OnEntry();
        root.DoTransitions();
        root.DoTransitions();
        Assert.Equal(new[] { "enter A" }, log);

        // Both transitions run in one DoTransitions, in the order queued. The CALL pushes B over A
        // without exiting A, and the TAILCALL then exits B and enters C in its place, leaving C on
        // top of A.
        group.AddTransition(new Transition(null, "B", TransitionType.CALL));
        group.AddTransition(new Transition("B", "C", TransitionType.TAILCALL));
        root.DoTransitions();
        Assert.Equal(new[] { "enter A", "enter B", "exit B", "enter C" }, log);
        Assert.True(group.IsForeground(c));

        // Returning from A pops C above it too, and the emptied group leaves its parent.
        log.Clear();
        group.AddTransition(new Transition("A", null, TransitionType.RETURN));
        root.DoTransitions();
        // The state on top leaves first: C exits before A.
        Assert.Equal(new[] { "exit C", "exit A" }, log);
        Assert.True(root.IsStackEmpty());
    }

    private class ProbeFSM : AppFSMBase
    {
        /// <summary>
        /// Start reads this static probe, so it has to be set before the component is added.
        /// </summary>
        public static Probe probe;
        /// <summary>
        /// Start adds the probe as a state of this machine and turns multi-touch off; Update runs
        /// the machine each frame.
        /// </summary>
        void Start()
        {
            base.Start();
            AddState(probe);
            multiTouchEnabled = false;
        }
        void Update() { UpdateFSM(); }
    }

    [Fact]
    public void SwipesNeedAbout115PixelsWithin30DegreesOfAnAxis()
    {
        using (World w = new World())
        {
            ProbeFSM.probe = new Probe("P", w.Log);
            new GameObject("fsm").AddComponent<ProbeFSM>();
            // The two frames let Start run before any swipe.
            w.Frames(2);
            // Traced against the test name: 200 right gives Right and 200 down, given as -200,
            // gives Down. 100 pixels is too short. (200, 150) is about 37 degrees off the axis and
            // is refused, while (-200, 60), about 17 degrees off, gives Left.
            w.Swipe(200, 0);
            w.Swipe(0, -200);
            w.Swipe(100, 0);
            w.Swipe(200, 150);
            w.Swipe(-200, 60);
            Assert.Equal(new[] { "swipe Right", "swipe Down", "swipe Left" }, w.Log.Where(l => l.StartsWith("swipe")));
        }
    }

    // The level board without the game around it: 80 by 107 cells, the cursor on the left border.
    private static GameAreaHandler Board()
    {
        // The board reports its progress to SelraVanFSM.appFSM, which the tests below read, and
        // the renderer named GameArea_0 receives its data texture.
        SelraVanFSM.appFSM = new GameObject("app").AddComponent<SelraVanFSM>();
        new GameObject("GameArea_0").AddComponent<MeshRenderer>();
        GameAreaHandler board = new GameAreaHandler(640.0f, 855.0f, 8.0f, 640.00f, 960.0f);
        // resetToStartLevel puts the cursor at its start on the left border before the board is
        // used.
        board.resetToStartLevel();
        return board;
    }

    // The middle of a cell, in world units.
    private static Vector2 Cell(int x, int y)
    {
        // Each cell is 8 units; subtracting 40 and 53.5 centres the grid, adding 4 reaches the
        // cell's middle, and the result is scaled by 0.015 in x and 0.016 in y. For Cell(0, 56): x
        // is (-320 + 4) * 0.015 = -4.74 and y is (20 + 4) * 0.016 = 0.384.
        return new Vector2(((x - 40) * 8 + 4) * 0.015f, ((y - 53.5f) * 8 + 4) * 0.016f);
    }

    private static PointType At(GameAreaHandler board, int x, int y)
    {
        Vector2 p = Cell(x, y);
        // Looks up what the board holds at the middle of cell (x, y).
        return board.getContentAt(p.x, p.y);
    }

    [Fact]
    public void TheBorderWalkGoesRoundTheBoardAndKeepsTheRemainder()
    {
        using (World w = new World())
        {
            GameAreaHandler board = Board();
            Vector3 start = board.getCursorScreenPosition(0);
            // Moving 29 units, three cells of 8 plus 5, walks up from row 53 to row 56 and returns
            // the unused 5.
            Assert.Equal(5f, board.moveAlongBorders(false, 3 * 8 + 5), 3);
            Assert.Equal(MoveDirection.Up, board.getLastMoveDirection());
            Assert.Equal(Cell(0, 56).y, board.getCursorScreenPosition(0).y, 2);
            // Passing true walks the other way, here back down the three cells.
            board.moveAlongBorders(true, 3 * 8);
            Assert.Equal(MoveDirection.Down, board.getLastMoveDirection());
            // A full lap of the 80 by 107 border is 2 * (80 + 107) - 4 = 370 cells, or 2960 units,
            // and brings the cursor back to its start.
            board.moveAlongBorders(true, (2 * (80 + 107) - 4) * 8);
            Assert.Equal(start.x, board.getCursorScreenPosition(0).x, 2);
            Assert.Equal(start.y, board.getCursorScreenPosition(0).y, 2);
        }
    }

    [Fact]
    public void AClosedLineFillsTheSmallerSideAndAnOpenOneIsWipedAfterADeath()
    {
        using (World w = new World())
        {
            GameAreaHandler board = Board();
            // The cursor walks up 20 cells to row 73, and holdPosition is called before drawing
            // starts.
            board.moveAlongBorders(false, 20 * 8);
            board.holdPosition();
            DrawResult result;
            board.moveDrawingLines(MoveDirection.Right, 30 * 8, out result);
            Assert.Equal(DrawResult.Ok, result);
            // After 30 cells to the right the line is still open: (10, 73) is OpenLine, a 0.5
            // square around the cell just above touches it, and one around row 90 does not.
            Assert.Equal(PointType.OpenLine, At(board, 10, 73));
            Assert.True(board.checkCollisionWithOpenLineInRect(Cell(10, 74).x, Cell(10, 74).y, 0.5f, 0.5f));
            Assert.False(board.checkCollisionWithOpenLineInRect(Cell(10, 90).x, Cell(10, 90).y, 0.5f, 0.5f));
            // Another 60 cells reach the right border and close the area: the smaller side above
            // row 73 is filled, and the part below stays empty.
            board.moveDrawingLines(MoveDirection.Right, 60 * 8, out result);
            Assert.Equal(DrawResult.ClosedArea, result);
            Assert.Equal(PointType.InnerArea, At(board, 40, 90));
            Assert.Equal(PointType.Empty, At(board, 40, 30));
            // copyDataToTextureFake writes the cells into _GameDataTex on GameArea_0, where a
            // filled cell's green channel matches Color.green.
            board.copyDataToTextureFake();
            Texture2D data = (Texture2D)World.Find("GameArea_0").renderer.material.GetTexture("_GameDataTex");
            Assert.Equal(Color.green.g, data.GetPixel(40, 90).g);
            // levelProgress is the integer percentage of filled cells among filled and empty ones,
            // counted here cell by cell; this board lands between 25 and 35.
            int filled = 0, empty = 0;
            for (int x = 0; x < 80; x++)
                for (int y = 0; y < 107; y++)
                {
                    if (At(board, x, y) == PointType.InnerArea) filled++;
                    if (At(board, x, y) == PointType.Empty) empty++;
                }
            Assert.Equal(filled * 100 / (filled + empty), SelraVanFSM.appFSM.levelProgress);
            Assert.InRange(SelraVanFSM.appFSM.levelProgress, 25, 35);

            // A line from the new border that runs back into itself is lost, and wiped.
            board.moveAlongBorders(true, 30 * 8);
            board.holdPosition();
            // The four strokes end in TouchedLine.
            board.moveDrawingLines(MoveDirection.Down, 10 * 8, out result);
            board.moveDrawingLines(MoveDirection.Right, 5 * 8, out result);
            board.moveDrawingLines(MoveDirection.Up, 5 * 8, out result);
            board.moveDrawingLines(MoveDirection.Left, 10 * 8, out result);
            Assert.Equal(DrawResult.TouchedLine, result);
            // resetToAfterDeath removes the open line, leaving row 40 empty between x 1 and 78.
            // The filled area is kept, and progress matches a fresh calculateLevelProgress.
            board.resetToAfterDeath();
            Assert.Equal(board.calculateLevelProgress(), SelraVanFSM.appFSM.levelProgress);
            Assert.DoesNotContain(Enumerable.Range(1, 78), x => At(board, x, 40) != PointType.Empty);
            Assert.Equal(PointType.InnerArea, At(board, 40, 90));
        }
    }

    [Fact]
    public void TheMusicFadesTheOtherLoopOutAndFollowsTheMasterVolume()
    {
        using (World w = new World())
        {
            w.Start().Wait(1);
            MusicHandler music = SelraVanFSM.musicHandler;
            AudioSource[] loops = music.gameObject.GetComponents<AudioSource>();
            // The master volume scales the playing loop, which reads 0.5 after one frame.
            music.SetMasterVolume(0.5f);
            w.Frames(1);
            Assert.Equal(0.5f, loops[0].volume);
            // Switching loops fades them linearly at 2 per second times the master volume. After
            // six frames the old loop has lost 6 * 2 * FrameTime of its share and the new one has
            // gained it, so a full fade takes half a second.
            music.SetCurrentMusic(AppSettings.MUSIC_GAME);
            w.Frames(6);
            Assert.Equal(0.5f * (1 - 6 * 2 * World.FrameTime), loops[0].volume, 3);
            Assert.Equal(0.5f * 6 * 2 * World.FrameTime, loops[1].volume, 3);
            // With no music set, both loops stop within a second.
            music.SetCurrentMusic(null);
            w.Wait(1);
            Assert.False(loops[0].isPlaying || loops[1].isPlaying);
        }
    }

    [Fact]
    public void EnemiesBounceOffTheBorderAndSwapVelocitiesWhenTheyMeet()
    {
        using (World w = new World())
        {
            w.PlayedBefore();
            w.Start().EnterGame();
            Enemy enemy = World.Play.enemies[0];
            // An enemy at x 4.2 moving right reverses within a second and stays between 3.5 and
            // 4.7.
            enemy.transform.position = new Vector3(4.2f, 0, -0.5f);
            enemy.deltaX = 1;
            enemy.deltaY = 0;
            w.Wait(1);
            Assert.Equal(-1f, enemy.deltaX);
            Assert.InRange(enemy.transform.position.x, 3.5f, 4.7f);

            // A second enemy, half a unit to the right and moving up at 2, meets the first within
            // one frame, and they swap velocities: the first now moves up at 2 and the other left
            // at 1.
            Enemy other = ((GameObject)Object.Instantiate(Resources.Load(AppSettings.ENEMY_2_PREFAB))).GetComponent<Enemy>();
            other.transform.position = enemy.transform.position + new Vector3(0.5f, 0, 0);
            other.deltaX = 0;
            other.deltaY = 2;
            w.Frames(1);
            Assert.Equal(2f, enemy.deltaY);
            Assert.Equal(-1f, other.deltaX);
        }
    }
}
