/*
 * Checks the scrolling sine trace in scene 1 through the points the stub VectorLine records after
 * its transform.
 */
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;
using Xunit;

public class GraphTests
{
    [Fact]
    public void SineTraceScrollsWithItsNewestPointHeld()
    {
        Host.Load(1, null);
        VerticalAxis axis = GameObject.Find("VerticalAxis").GetComponent<VerticalAxis>();
        Transform canvas = GameObject.Find("VectorCanvas").transform;
        for (int frame = 1; frame <= 2; frame++)
        {
            Host.Run(1);
            List<Vector2> drawn = VectorLine.drawn["SineLine"];
            Assert.Equal(1200, drawn.Count);
            // The canvas is shifted by −(t − 250), so the newest point, drawn at x = t, always
            // lands at 250.
            Assert.Equal(-(axis.t - 250), canvas.position.x, 1e-3f);
            Assert.Equal(canvas.position.x, axis.xPos);
            Assert.Equal(10f, canvas.localScale.y);
            // Start put the first point at t = 150.1; each frame drops the oldest.
            Assert.Equal(150.1f + 0.1f * frame, drawn[0].x - axis.xPos, 0.02f);
            Assert.Equal(150.1f + 0.1f * (frame + 1), drawn[1].x - axis.xPos, 0.02f);
            Assert.Equal(250f, drawn[drawn.Count - 1].x, 0.01f);
        }
    }

    [Fact]
    public void CircularBufferDropsTheOldestOnceFull()
    {
        // With capacity 3, the fourth and later Adds must evict the oldest items in order.
        CircularBuffer<int> buffer = new CircularBuffer<int>(3);
        buffer.Add(1);
        buffer.Add(2);
        Assert.Equal(new[] { 1, 2 }, buffer.ToList());
        for (int i = 3; i <= 5; i++) { buffer.Add(i); }
        Assert.Equal(new[] { 3, 4, 5 }, buffer.ToList());
        Assert.Equal(3, buffer.Count);
    }
}
