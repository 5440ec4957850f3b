/*
 * Lists the modes a lightning bolt animation can run in.
 */
namespace DigitalRuby.LightningBolt
{
    public enum LightningBoltAnimationMode
    {
        None,
        Random,
        Loop,
        PingPong
    }
}
