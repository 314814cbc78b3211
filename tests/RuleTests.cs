/*
 * Checks single-script edge cases in the classroom that Play sets up. These are repeated or
 * overlapping presses, moving between students, the meter's floor, desk choice when desks just
 * suffice, the teacher's grace before a look, and a music fade reversed midway. Several cases
 * place the player at exact points, so the seat's reach of 1 unit (two radii of 0.5) decides
 * whether it counts as seated.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The rules that the jobs rest on, by script. GameManager's (no win before the last laugh, no count
// after the end) and the music's peaks are asserted in the job tests, on the same paths.
public class PlayerControllerTests : Play
{
    [Fact]
    public void ARepeatedTicklePressDoesNotRestartTheSequence()
    {
        Walk(Students[0].transform.position);
        // The second press comes 0.4 s after the first. A meter of 1 after 0.6 s shows the
        // sequence was not started over.
        Do("tickle", "wait 0.4", "tickle", "wait 0.2");
        Assert.Equal(1, Meter(Students[0]));
    }

    [Fact]
    public void LeavingAStudentStopsItsTickling()
    {
        Walk(Students[0].transform.position);
        Do("tickle", "wait 1");
        Walk(default);
        Do("wait 1.5");
        // After walking away and waiting 1.5 s, the meter must still read 1.
        Assert.Equal(1, Meter(Students[0]));
    }

    [Fact]
    public void EnteringASecondStudentStopsTheFirstAndLeavingThemBothIsSafe()
    {
        // The left side's two students get triggers that meet halfway between them.
        Student[] left = Students.Where(s => !s.isRight).ToArray();
        (Vector3 a, Vector3 b) = (left[0].transform.position, left[1].transform.position);
        // Each radius is half the gap between the two left desks, for example 1.5 when they are 3
        // apart. The two triggers then meet at the midpoint the player walks through.
        System.Array.ForEach(left, s => s.GetComponent<Collider2D>().radius = System.Math.Abs(a.y - b.y) / 2);
        Walk(a);
        Do("tickle", "wait 0.6");
        Walk(new Vector3(a.x, (a.y + b.y) / 2, 0));
        Walk(b);
        Walk(new Vector3(0, b.y, 0));
        // The first student's meter must stay at 1 once the player enters the second student's
        // trigger.
        Assert.Equal(1, Meter(left[0]));
    }
}

public class StudentTests : Play
{
    [Fact]
    public void TheMeterNeverFallsBelowZero()
    {
        Walk(Students[0].transform.position);
        // Half a second of tickling, then 4.5 s without it, must leave the meter at 0 rather than
        // below.
        Do("tickle", "wait 0.5", "release", "wait 4.5");
        Assert.Equal(0, Meter(Students[0]));
    }

    [Fact]
    public void StudentsOfOneSideNeverShareADeskWhenTheDesksJustSuffice()
    {
        // Eight seeds vary the random choices that decide the desks.
        for (int seed = 1; seed <= 8; seed++)
        {
            Program.Start(seed);
            Do("play");
            foreach (Student student in Students)
            {
                // The new scene's scripts start only on the next Run frame. The desk lists are cut
                // to two per side before "wait 0.02" lets the students choose.
                student.leftPositions = student.leftPositions[..2];
                student.rightPositions = student.rightPositions[..2];
            }
            Do("wait 0.02");
            Assert.Equal(4, Students.Select(s => s.transform.position).Distinct().Count());
        }
    }
}

public class TeacherTests : Play
{
    [Fact]
    public void APlayerBackInTheSeatWithinTheGraceSurvivesTheLook()
    {
        Until("IsWarning True");
        // At y = -1.2 the player is 1.2 from the seat, beyond the reach of 1. A move of 0.1 s at 4
        // units a second brings it to -0.8, inside the reach.
        Walk(new Vector3(0, -1.2f, 0));
        string shown = Until("IsLooking True") + Do("move 0 1", "wait 0.1", "move 0 0", "wait 1");
        Assert.DoesNotContain("Lose", shown);
    }

    [Fact]
    public void LeavingTheSeatDuringALookLosesAtOnceAndTheTeacherTurnsNoMore()
    {
        Until("IsLooking True");
        // The player leaves the seat 0.3 s into the look.
        Do("wait 0.3");
        Assert.Contains("trigger Lose", Do("move 0 -1", "wait 0.3"));
        string after = Do("move 0 0", "wait 20");
        // Twenty seconds after the loss must show no new warning and no resumed voice.
        Assert.DoesNotContain("IsWarning True", after);
        Assert.DoesNotContain("TeachingVoice: plays", after);
    }

    [Fact]
    public void LeavingTheSeatWithinTheGraceLosesOnce()
    {
        Until("IsWarning True");
        // At y = -0.9 the player is within the seat's reach. The later move takes it to -2.9, and
        // splitting on "trigger Lose" giving two parts means exactly one loss.
        Walk(new Vector3(0, -0.9f, 0));
        string shown = Until("IsLooking True") + Do("move 0 -1", "wait 0.5");
        Assert.Equal(2, shown.Split("trigger Lose").Length);
    }
}

public class MusicManagerTests : Play
{
    [Fact]
    public void AFadeCutShortByTheOppositeOneTurnsRound()
    {
        MusicManager music = Object.FindObjectOfType<MusicManager>();
        // The player goes down to y = -2, then back up to -0.8 and into the seat after 0.3 s,
        // cutting short the fade toward tense.
        Do("move 0 -1", "wait 0.5", "move 0 1", "wait 0.3", "move 0 0");
        for (int step = 0; step < 12; step++)
        {
            (float calm, float tense) = (music.calm.volume, music.tense.volume);
            Do("wait 0.1");
            // Over the next 1.2 s, calm must never fall and tense must never rise.
            Assert.True(music.calm.volume >= calm && music.tense.volume <= tense);
        }
        Assert.Equal((0.8f, 0f), (music.calm.volume, music.tense.volume));
    }
}
