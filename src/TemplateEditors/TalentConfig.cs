/*
 * Keeps a static registry of talent settings dictionaries keyed by TalentType. Set adds an entry
 * or replaces an existing one. Get throws for a type that was never set.
 */
using System.Collections.Generic;

public class TalentConfig
{
    private static Dictionary<TalentType, IDictionary<string, object>> configs = new Dictionary<TalentType, IDictionary<string, object>>();

    public static void Set(TalentType talentType, IDictionary<string, object> config)
    {
        // Checking first lets a repeated Set replace the old entry instead of Add throwing on a
        // duplicate key.
        if (configs.ContainsKey(talentType))
        {
            configs[talentType] = config;
        }
        else
        {
            configs.Add(talentType, config);
        }
    }

    public static IDictionary<string, object> Get(TalentType talentType)
    {
        return configs[talentType];
    }
}
