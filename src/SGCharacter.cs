/*
 * Holds one character's progress (xp, level and three bonus stat values) and reads level
 * thresholds and base health from GM tables indexed by the character's name. It writes and reads
 * that progress as five ints in a fixed order.
 */
using UnityEngine;

public class SGCharacter
{
    public string name;
    public int xp;
    public int level;
    public int[] bonusStats;
    
    public SGCharacter(string charName) 
    {
        name = charName;

        for (int i = 0; i < GM.CHARACTERS.Length; ++i)
        {
            if (GM.CHARACTERS[i] == charName)
            {
                break;
            }
        }
        xp = 0;
        level = 1;
        bonusStats = new int[3];
    }

    public int NextLevelXP
    {
        get
        {
            // The requirement grows linearly, e.g. level 3 needs BASE_XP_REQ plus the character's
            // offset plus 2 × PERLEVEL_XP_REQ_INC.
            return GM.BASE_XP_REQ + GM.CHARACTER_XP_REQ_OFFSET[name] + (level - 1) * GM.PERLEVEL_XP_REQ_INC;
        }
    }

    public int BaseHealth
    {
        get
        {
            return GM.CHARACTER_BASEHEALTH[name];
        }
    }

    //Save stats
    public void Save(ByteSerializer serializer)
    {
        // Load reads these back in the same order, so both must change together.
        serializer.Add(xp);
        serializer.Add(level);
        serializer.Add(bonusStats[0]);
        serializer.Add(bonusStats[1]);
        serializer.Add(bonusStats[2]);
    }

    //Load stats
    public SGCharacter Load(ByteSerializer serializer)
    {
        xp = serializer.GetInt();
        level = serializer.GetInt();
        bonusStats[0] = serializer.GetInt();
        bonusStats[1] = serializer.GetInt();
        bonusStats[2] = serializer.GetInt();

        return this;
    }
}
