using UnityEngine;
using Xunit;

public class JoinTests
{
    [Fact]
    public void TwoCubesJoinFaceToFace()
    {
        GameScene s = Play.Start("Default");
        GameObject a = Play.Take(s, "Cube");
        GameObject b = Play.Take(s, "Cube");
        Play.Place(s, b, new Vector3(8, 8, -8));
        Play.Place(s, a, new Vector3(10, 8, -8.5f));
        Play.Drag(s, a, new Vector3(9, 8, -8.5f));
        Play.Orbit(37.5f);
        Play.Drag(s, a, new Vector3(9, 8, -8f));
        System.Console.WriteLine(a.transform.position + " " + b.transform.position + " " + a.transform.parent + " " + b.transform.parent);
        Assert.Empty(Host.Errors);
        Assert.True(a.transform.parent == b.transform || b.transform.parent == a.transform);
    }
}
