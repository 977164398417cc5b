using UnityEngine;

namespace JellyBubble
{
    /// <summary>
    /// Sound effects, in the order of SoundManager's sources. The values count: SoundManager pools
    /// the effects from Jump up to 29 and warms its pools by value (Coin 2, TakeAlphabet through
    /// GhostDead 12-22, ShootShuriken 23).
    /// </summary>
    public enum FX
    {
        Jump,
        JumpHigh,
        Coin,
        Button,
        BuyAvatar,
        HitPig,
        Damage1,
        Damage2,
        Fall,
        ResultNewRecord,
        ResultPet,
        ResultRecoding,
        TakeAlphabet,
        TakeBerry,
        TakeBoost,
        TakeNinja,
        TakePet,
        TakeRocket,
        TakeOverwhelming,
        TakeGiant,
        TakeMagnet,
        SpikeDead,
        GhostDead,
        ShootShuriken,
        QuizCorrect,
        QuizIncorrect,
        QuizRoundSucc,
        QuizRoundFail,
        QuizAllRoundSucc,
        QuizMcBlah,
    }

    /// <summary>
    /// Background music: the game, the lobby and the quiz.
    /// </summary>
    public enum BG
    {
        BGM_1,
        BGM_2,
        BGM_QUIZ,
    }

    /// <summary>
    /// A pooled sound player: the effect it plays and the AudioSource on its object.
    /// </summary>
    public class GameSound : BaseObject
    {
        public FX FxType;
        public AudioSource GameAudio;
    }
}
