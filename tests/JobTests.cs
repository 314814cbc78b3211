/*
 * Drives the game through Program.Execute, starting from the classroom that Play's constructor
 * loads with seed 4 after one frame. Each test checks either the log lines printed in a window or
 * the state of the objects, for one feature from start to end. Timings are read from the simulated
 * time that leads each log line, using At. Tests that need the menu call Program.Start again,
 * since the constructor has already played.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>One test a job, played through the start's scenes.</summary>
public class JobTests : Play
{
    [Fact]
    public void PlayLoadsTheClassroomAfterTheMenu()
    {
        // The constructor has already loaded the classroom. Starting again brings back the menu so
        // that "play" can be checked from there.
        Program.Start(4);
        Do("play");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.NotNull(Object.FindObjectOfType<Teacher>());
        Assert.Null(Object.FindObjectOfType<MainMenu>());
    }

    [Fact]
    public void OpenSwapsTheMainPanelForTheSubmenuAndBackUndoesIt()
    {
        Program.Start(4);
        // Exactly two lines are expected, the main panel hidden and then the submenu shown. The
        // \S+ matches each line's time stamp.
        Assert.Matches(@"^\S+ MainPanel: hidden\n\S+ Credits: shown\n$", Do("open Credits"));
        Assert.Matches(@"^\S+ Credits: hidden\n\S+ MainPanel: shown\n$", Do("back Credits"));
    }

    [Fact]
    public void TimerShowsEachSecond()
    {
        // The constructor ran 0.02 s, so this window ends at 3.52 s. The timer should show 1, 2
        // and 3 but not yet 4.
        string shown = Do("wait 3.5");
        Assert.Equal(["1", "2", "3"], Regex.Matches(shown, @"Timer: text (\d+)").Select(m => m.Groups[1].Value));
        Assert.Equal(2, At(shown, "text 3") - At(shown, "text 1"), 3);
    }

    [Fact]
    public void PlayerMovesAtFourUnitsASecondUntilTheMoveIsCanceled()
    {
        Transform player = Object.FindObjectOfType<PlayerController>().transform;
        // Half a second is 25 frames of 0.02 s. Reaching y = -2 from the seat at 0 means 4 units a
        // second.
        string shown = Do("move 0 -1", "wait 0.5");
        Assert.Equal(-2, player.position.y, 3);
        Assert.Contains("Player: Vertical -1", shown);
        Assert.Contains("Player: Speed 1", shown);
        // A zero vector arrives as canceled, so the player should stop with its position unchanged
        // and Speed back at 0.
        shown = Do("move 0 0", "wait 0.5");
        Assert.Equal(-2, player.position.y, 3);
        Assert.Contains("Player: Speed 0", shown);
    }

    [Fact]
    public void StudentsStartAtFreeDesksOfTheirSideWithARandomSpriteAndAnEmptyMeter()
    {
        // Four distinct positions mean no two students share a desk.
        Assert.Equal(4, Students.Select(s => s.transform.position).Distinct().Count());
        foreach (Student student in Students)
        {
            Assert.Equal(student.isRight ? 3 : -3, student.transform.position.x);
            Assert.Contains(student.transform.position.y, new[] { 0f, 3f, 6f });
            Assert.Equal(0, Meter(student));
            // Since(0) includes the constructor's frame, when the students set their sprites.
            Assert.Contains(student.gameObject.name + ": sprite kid-", Since(0));
        }
    }

    [Fact]
    public void TicklingFillsTheMeterUntilTheStudentLaughsForGood()
    {
        Student student = Students[0];
        // Tickling from the seat, away from any student, should change no meter value.
        Assert.DoesNotContain("value", Do("tickle", "wait 0.5", "release"));
        Walk(student.transform.position);
        Do("tickle", "wait 1.6");
        // These are the meter values the test requires: 3 after 1.6 s of tickling, and 1 after a
        // further 3.2 s without it.
        Assert.Equal(3, Meter(student));
        Do("release", "wait 3.2");
        Assert.Equal(1, Meter(student));
        string shown = Do("tickle", "wait 4.6");
        Assert.True(student.isLaughing);
        // On the final laugh, the log order is the meter's Vanish trigger, then a pitch line, then
        // a one-shot on the same student.
        Assert.Matches(@"Meter1: trigger Vanish\n\S+ Student1: pitch \S+\n\S+ Student1: plays once", shown);
        Walk(default);
        Do("wait 3");
        Assert.True(student.isLaughing);
        // After the laugh, walking away and waiting leaves the student laughing with the meter at
        // 10.
        Assert.Equal(10, Meter(student));
    }

    [Fact]
    public void LastLaughWinsAndFreezesTheTime()
    {
        // The mark is taken before the loop, so Since(start) covers every round of every student.
        int start = Mark;
        foreach (Student student in Students)
        {
            Assert.DoesNotContain("trigger Win", Since(start));
            while (!student.isLaughing)
            {
                // Tickle until the warning, then wait in the seat until the teacher turns back.
                int mark = Mark;
                Walk(student.transform.position);
                Do("tickle");
                // Until gives up after 3000 frames, so a stuck round cannot hang the test.
                Until(() => student.isLaughing || Since(mark).Contains("IsWarning True"));
                Do("release");
                Walk(default);
                Until(() => student.isLaughing || Since(mark).Contains("IsLooking False"));
            }
        }
        string shown = Since(start);
        // The last timer text before the win must equal the frozen time shown on the end screen.
        string time = Regex.Matches(shown, @"Timer: text (\d+)").Last().Groups[1].Value;
        Assert.Contains("FinalTime: text Time: " + time, shown);
        // The log order is the timer hidden, the voice stopped, one line of any kind, the win
        // sound, and then the Win trigger.
        Assert.Matches(@"Timer: hidden\n\S+ TeachingVoice: stops\n.*\n\S+ EndSound: plays once win\n\S+ EndScreen: trigger Win", shown);
        Assert.DoesNotContain("Timer", Do("wait 2"));
    }

    [Fact]
    public void TeacherPausesTheVoiceWarnsLooksAndTurnsBack()
    {
        string shown = Until("TeachingVoice: plays");
        Assert.Matches(@"TeachingVoice: pauses\n\S+ Warning: IsWarning True\n\S+ Warning: plays warning\n"
            + @"(.*\n)*\S+ Warning: IsWarning False\n\S+ Teacher: IsLooking True\n(.*\n)*\S+ Teacher: IsLooking False\n\S+ TeachingVoice: plays lesson", shown);
        // The first pause must come between 2.1 and 9.1 s after the voice first plays.
        Assert.InRange(At(shown, "pauses") - At(Since(0), "TeachingVoice: plays"), 2.1, 9.1);
        // The look must begin 2.9 s after the pause, to two decimal places.
        Assert.Equal(2.9, At(shown, "IsLooking True") - At(shown, "pauses"), 2);
        Assert.InRange(At(shown, "IsLooking False") - At(shown, "IsLooking True"), 2.17, 5.19);
    }

    [Fact]
    public void TeacherFindingThePlayerOutOfTheSeatLoses()
    {
        Until("IsWarning True");
        Walk(Students[0].transform.position);
        Do("tickle");
        string shown = Until("EndScreen: trigger Lose");
        float meter = Meter(Students[0]);
        // With the player out of the seat, Lose must follow the start of the look by 0.18 s.
        Assert.Equal(0.18, At(shown, "trigger Lose") - At(shown, "IsLooking True"), 2);
        Assert.Matches(@"TeachingVoice: stops\n.*\n\S+ EndSound: plays once lose\n", shown);
        // After the loss, the timer must stop printing and further tickling must leave the meter
        // where it was.
        Assert.DoesNotContain("Timer", Do("release", "tickle", "wait 2"));
        Assert.Equal(meter, Meter(Students[0]));
        Walk(default);
        // Leaving the seat again after the loss must not trigger a second Lose.
        Assert.DoesNotContain("Lose", Do("move 0 -1", "wait 0.5"));
    }

    [Fact]
    public void MusicTurnsTenseAwayFromTheSeatAndCalmBackInIt()
    {
        MusicManager music = Object.FindObjectOfType<MusicManager>();
        // The point (0, -2) is out of the seat. After one second the tense track must have taken
        // over, at 0.6.
        Walk(new Vector3(0, -2, 0));
        Do("wait 1");
        Assert.Equal((0f, 0.6f), (music.calm.volume, music.tense.volume));
        Walk(default);
        Do("wait 1");
        Assert.Equal((0.8f, 0f), (music.calm.volume, music.tense.volume));
    }

    [Fact]
    public void RestartLoadsTheClassroomAfresh()
    {
        Student old = Students[0];
        UnityEngine.UI.Slider oldMeter = old.GetComponentInChildren<UnityEngine.UI.Slider>();
        Walk(old.transform.position);
        Do("tickle", "wait 1.5", "release");
        string shown = Do("restart", "wait 3.5");
        Assert.Equal(["1", "2", "3"], Regex.Matches(shown, @"Timer: text (\d+)").Select(m => m.Groups[1].Value));
        // The old slider belongs to an object the reload dropped from the engine, so it keeps its
        // 3 and gets no further updates.
        Assert.Equal(3, oldMeter.value);
        Assert.DoesNotContain(old, Students);
        Assert.All(Students, s => Assert.Equal(0, Meter(s)));
        // The four new students each set a sprite, which shows they were built and started afresh.
        Assert.Equal(4, Regex.Matches(shown, @"Student\d: sprite").Count);
    }
}
