using UnityEngine;
using Xunit;

public class PlayerRecognitionTests
{
    [Fact]
    public void RaisedLeftHandPicksThePlayerUntilLostOrReset()
    {
        // In each recorded frame, players are separated by "|" and "-" is a frame with no bodies.
        // A left hand at 0.2 or 0.5, below or level with the 0.5 head, picks no one; at 0.8 it
        // picks slot 2.
        Host.Load(1, string.Join("\n",
            "2 Head=0,0.5,2 HandLeft=-0.3,0.2,2",
            "2 Head=0,0.5,2 HandLeft=-0.3,0.5,2",
            "1 Head=0,0.5,2 HandLeft=-0.3,0.2,2 | 2 Head=0,0.5,2 HandLeft=-0.3,0.8,2",
            "-",
            "2 Head=0,0.5,2 HandLeft=-0.3,0.8,2"));
        Host.Run(1);
        Assert.Equal(-1, PlayerRecognizer.playerIndex);
        Host.Run(1);
        Assert.Equal(-1, PlayerRecognizer.playerIndex);
        Host.Run(1);
        Assert.Equal(2, PlayerRecognizer.playerIndex);
        Host.Run(1);
        // Losing every body unpicks the player at once.
        Assert.Equal(-1, PlayerRecognizer.playerIndex);
        Host.Run(1);
        Assert.Equal(2, PlayerRecognizer.playerIndex);
        GameObject.Find("PlayerRecognizer").GetComponent<PlayerRecognizer>().resetPlayer();
        // resetPlayer clears the static index without waiting for a frame.
        Assert.Equal(-1, PlayerRecognizer.playerIndex);
    }
}
