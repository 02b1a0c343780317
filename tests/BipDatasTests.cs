/*
 * Checks that BipDatas.AddMotion drops an earlier motion of the same name and appends the new one,
 * and that GetMotion gives null for a name it lacks.
 */
using Xunit;

public class BipDatasTests
{
    [Fact]
    public void AddMotion_ReplacesAMotionOfTheSameNameAtTheEnd()
    {
        BipDatas datas = new BipDatas();
        datas.bipMotions = new BipManager.BipMotion[0];
        BipManager.BipMotion idle = new BipManager.BipMotion("idle", 1);
        BipManager.BipMotion newIdle = new BipManager.BipMotion("idle", 2);

        datas.AddMotion(idle);
        datas.AddMotion(new BipManager.BipMotion("wave", 1));
        datas.AddMotion(newIdle);

        // Adding idle, wave, idle gives "wave, idle": the first idle is removed, not overwritten
        // in place.
        Assert.Equal(new[] { "wave", "idle" }, System.Array.ConvertAll(datas.bipMotions, motion => motion.name));
        Assert.Same(newIdle, datas.GetMotion("idle"));
    }

    [Fact]
    public void GetMotion_UnknownName_IsNull()
    {
        BipDatas datas = new BipDatas();
        datas.bipMotions = new[] { new BipManager.BipMotion("idle", 1) };

        Assert.Null(datas.GetMotion("run"));
    }
}
