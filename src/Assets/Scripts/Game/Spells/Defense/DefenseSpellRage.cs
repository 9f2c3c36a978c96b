/*
 * Defender rage buff: every 5 s each unit of the helped team receives a DefenseRage condition. Its
 * strength is the level's defenseEffect divided by 100, for example 20 → 0.2.
 */
using UnityEngine;

public class DefenseSpellRage : DefenseSpellBuff {
    private void Awake()
    {
        MagicLevelConfig conf = MagicConfig.Load(MagicManager.MAGIC_TYPE.RAGE).levels[GameData.Magic.GetDefenderMagicLevel(MagicManager.MAGIC_TYPE.RAGE)];
        effect = conf.defenseEffect / 100.0f;
    }

    protected override void OnApply(Unit item)
    {
        item.ApplyCondition(new Conditions.DefenseRage(effect));
    }
}
