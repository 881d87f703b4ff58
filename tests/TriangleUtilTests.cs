/*
 * Checks that TriangleUtil.FlipTriangle works on index arrays of int, byte, ushort and uint.
 */
using Xunit;

public class TriangleUtilTests
{
    [Fact]
    public void FlipTriangle_reverses_the_winding_drops_a_trailing_part_and_widens()
    {
        // Eight indices hold two whole triangles plus two spare. The spare 6 and 7 are dropped and
        // each triple is reversed.
        Assert.Equal(new[] { 2, 1, 0, 5, 4, 3 }, TriangleUtil.FlipTriangle(new[] { 0, 1, 2, 3, 4, 5, 6, 7 }));
        // Top values of each width come back unchanged as ints.
        Assert.Equal(new[] { 255, 1, 0 }, TriangleUtil.FlipTriangle(new byte[] { 0, 1, 255 }));
        Assert.Equal(new[] { 65535, 1, 0 }, TriangleUtil.FlipTriangle(new ushort[] { 0, 1, 65535 }));
        Assert.Equal(new[] { 70000, 1, 0 }, TriangleUtil.FlipTriangle(new uint[] { 0, 1, 70000 }));
    }
}
