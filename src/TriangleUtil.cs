/*
 * Reverses triangle winding by emitting each group of three indices backwards, so [0,1,2,3,4,5]
 * becomes [2,1,0,5,4,3]; the byte, ushort and uint overloads widen to int and share the lazy int
 * version.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// トライアングル配列操作のユーティリティ
/// </summary>
public static class TriangleUtil
{
    public static IEnumerable<int> FlipTriangle(IEnumerable<byte> src)
    {
        return FlipTriangle(src.Select(x => (int)x));
    }

    public static IEnumerable<int> FlipTriangle(IEnumerable<ushort> src)
    {
        return FlipTriangle(src.Select(x => (int)x));
    }

    public static IEnumerable<int> FlipTriangle(IEnumerable<uint> src)
    {
        return FlipTriangle(src.Select(x => (int)x));
    }

    /// <summary>
    /// トライアングル表面が描画される向きを逆にする
    /// </summary>
    /// <param name="src">トライアングル配列</param>
    /// <returns>反転されたトライアングル配列</returns>
    public static IEnumerable<int> FlipTriangle(IEnumerable<int> src)
    {
        // Disposes the enumerator even if the caller stops early.
        using var it = src.GetEnumerator();
        while (true)
        {
            // A trailing one or two indices that form no full triangle are dropped.
            if (!it.MoveNext()) yield break;
            var i0 = it.Current;
            if (!it.MoveNext()) yield break;
            var i1 = it.Current;
            if (!it.MoveNext()) yield break;
            var i2 = it.Current;

            yield return i2;
            yield return i1;
            yield return i0;
        }
    }
}
