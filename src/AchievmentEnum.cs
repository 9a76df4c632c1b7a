/// <summary>
/// Achievement ids numbered 0 to 26 in declaration order: death, bomb-death, laser-death and jump
/// tiers, story unlocks per object type, and passing ten levels.
/// </summary>
public enum AchievmentEnum
{
    dead1 = 0,
    dead2 = 1,
    dead3 = 2,
    bombdead1 = 3,
    bombdead2 = 4,
    bombdead3 = 5,
    bombdead4 = 6,
    laserdead1 = 7,
    laserdead2 = 8,
    laserdead3 = 9,
    laserdead4 = 10,
    jumps1 = 11,
    jumps2 = 12,
    jumps3 = 13,
    jumps4 = 14,
    storyBomb = 15,
    storyLaser = 16,
    storyFreeze = 17,
    storySuper = 18,
    storySpeed = 19,
    storyMagnet = 20,
    storyReflector = 21,
    storyLaserBuilder = 22,
    storyBatman = 23,
    storyGhost = 24,
    storyFirst35 = 25,
    pass10Levels = 26
}
