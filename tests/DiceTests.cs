using UnityEngine;
using Xunit;

public class DiceTests : IClassFixture<TestHost>
{
    [Fact]
    public void ARollSettlesAndHandsOverTwoFaces()
    {
        Random.seed = 5;
        Scenes.MainCamera();
        DiceManager dice = Scenes.Instantiate("DiceManager").GetComponent<DiceManager>();
        int d1 = 0, d2 = 0;

        dice.StartRoll((r1, r2) => { d1 = r1; d2 = r2; });
        PlayerLoop.RunSeconds(0.5f);
        Assert.Equal(DiceManager.States.ReadyToRoll, dice.GetState());
        Input.SetMouseButton(0, true);
        PlayerLoop.RunFrame();
        Input.SetMouseButton(0, false);
        TestHost.RunUntil(() => d1 != 0, 10f);

        Assert.InRange(d1, 1, 6);
        Assert.InRange(d2, 1, 6);
        Assert.Equal(DiceManager.States.Inactive, dice.GetState());
    }
}
