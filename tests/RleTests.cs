using Xunit;

public class RleTests
{
    [Fact]
    public void EncodeThenDecodeGivesTheSameBytes()
    {
        byte[] data = { 5, 5, 5, 5, 5, 5, 7, 8, 8, 8, 8, 9 };
        byte[] packed = CRle.encode(data);
        Assert.NotNull(packed);
        Assert.True(packed.Length < data.Length);
        Assert.Equal(data, CRle.decode(packed));
    }
}
