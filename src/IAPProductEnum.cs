/// <summary>
/// The store's in-app products, one per buyable character.
/// </summary>
public enum IAPProductEnum
{
    SillySam, RocketFrog, DoorSlider, SledgeGirl, Giraffe, HockeyMonkey, BathtubBob, Snowman, CatOnAPlane,
    RoadWorker, PartyBoy, DesertPirate, Panda, ManInABox, CamelRider, BullRider, GeekySurfer, Android, Chicken,
    PoolPartyPig, Platypus, CouchSurfer, PsyFly, GingerCandyman, WhaleSailor, BlackNinja, Confectioner, Popcorn,
    GoldMiner, Rapper, TheKing, PartyGirl, SheRobot, CyclopBot, SugarRushGirl
}
