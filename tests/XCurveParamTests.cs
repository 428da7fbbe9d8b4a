/*
 * Checks that Evaluate divides time by TimeLen, clamps, loops or ping-pongs it into 0..1, then
 * scales Curve01 by MaxValue.
 */
using Xft;
using Xunit;

public class XCurveParamTests
{
    [Fact]
    public void EvaluateWrapsScaledTime()
    {
        var curve = new XCurveParam { MaxValue = 2, TimeLen = 4 };
        float At(float t) => curve.Curve01.Evaluate(t) * 2;
        Assert.Equal(At(0.25f), curve.Evaluate(1));
        Assert.Equal(2, curve.Evaluate(6));
        curve.WrapType = WRAP_TYPE.LOOP;
        Assert.Equal(At(0.25f), curve.Evaluate(9));
        Assert.Equal(0, curve.Evaluate(8));
        curve.WrapType = WRAP_TYPE.PINGPONG;
        // Ping-pong: 5.2/4 gives 1.3, which reflects to 0.7; 9.2/4 gives 2.3, which runs forward
        // again to 0.3.
        Assert.Equal(At(0.7f), curve.Evaluate(5.2f), 1e-4);
        Assert.Equal(At(0.3f), curve.Evaluate(9.2f), 1e-4);
    }
}
