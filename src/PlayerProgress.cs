/*
 * Builds a player's graph of stage and item unlocks from server progress data and answers lookups
 * on it. The PlayerProgress constructor parses each progression entry into an UnlockableStage and
 * files it under its StagesGroup. A second pass then links each stage to the stages and items it
 * unlocks. That pass must come after the first so that unlocks naming stages declared later still
 * resolve. Items are created on demand from unlock ids that match no stage, and are shared through
 * m_items. GameData.ApplyUnlocks later sets m_unlocked on these same objects by id.
 */
using System.Collections.Generic;

/// <summary>
/// Common base holding an id and an unlocked flag. The id is the key used in the PlayerProgress
/// dictionaries.
/// </summary>
public class Unlockable
{
    public string m_id;
    public bool m_unlocked = false;
    public Unlockable(string id)
    {
        m_id = id;
    }
}
public class UnlockableStage : Unlockable
{
    public List<StageMode> m_modes = new List<StageMode>();
    public StageType m_type;
    /// <summary>
    /// Seeds from the first of the stage's bonus ids found in the bonus table, or 0 when none
    /// matches.
    /// </summary>
    public int m_seeds;
    public StagesGroup m_group;
    /// <summary>
    /// The target comes from the progression entry. The current count comes from the unlocked-stage
    /// record and is 0 while the stage is locked.
    /// </summary>
    public int m_tgtWins;
    public int m_curWins;
    /// <summary>
    /// -1 means the level text gave no positive world or level number.
    /// </summary>
    public int m_world = -1;
    public int m_level = -1;
    public string m_name = string.Empty;

    /// <summary>
    /// Filled by the second pass of the PlayerProgress constructor with the stages and items this
    /// stage unlocks.
    /// </summary>
    public List<UnlockableStage> m_unlockStages = new List<UnlockableStage>();
    public List<UnlockableItem> m_unlockItems = new List<UnlockableItem>();

    public UnlockableStage(string id): base(id)
    {
    }
    
    /// <summary>
    /// Stage ids come first, then item ids, each in the order they were linked.
    /// </summary>
    public List<string> GetUnlocksAsList()
    {
        List<string> curUnlocks = new List<string>();
        foreach (UnlockableStage uni in m_unlockStages)
        {
            curUnlocks.Add(uni.m_id);
        }
        foreach (UnlockableItem uni in m_unlockItems)
        {
            curUnlocks.Add(uni.m_id);
        }
        return curUnlocks;
    }

    /// <summary>
    /// Copies every field, but the lists and the group are assigned by reference. Both stages then
    /// share the same lists, and a later change through one shows in the other.
    /// </summary>
    public void CloneUnlockableStage(UnlockableStage stage)
    {
        m_id = stage.m_id;
        m_type = stage.m_type;
        m_modes = stage.m_modes;
        m_seeds = stage.m_seeds;
        m_group = stage.m_group;
        m_tgtWins = stage.m_tgtWins;
        m_curWins = stage.m_curWins;
        m_world = stage.m_world;
        m_level = stage.m_level;
        m_name = stage.m_name;
        m_unlockStages = stage.m_unlockStages;
        m_unlockItems = stage.m_unlockItems;
        m_unlocked = stage.m_unlocked;
    }

    /// <summary>
    /// The ids L001 to L005 are the training stages.
    /// </summary>
    public bool IsTrainingStage()
    {
        return (m_id == "L001") || (m_id == "L002") || (m_id == "L003") || (m_id == "L004") || (m_id == "L005");
    }

    /// <summary>
    /// The training ids plus L008, L011 and so on up to L029, the last id of each three-id block in
    /// GetStageBossType.
    /// </summary>
    public bool IsBossStage()
    {
        return (m_id == "L001") || (m_id == "L002") || (m_id == "L003") || (m_id == "L004") || (m_id == "L005") ||
               (m_id == "L008") || (m_id == "L011") || (m_id == "L014") || (m_id == "L017") || (m_id == "L020") ||
               (m_id == "L023") || (m_id == "L026") || (m_id == "L029");
    }

    /// <summary>
    /// Maps each single training id, and each later block of three ids, to one enemy type. Any
    /// other id, including an unknown one, gives Player.
    /// </summary>
    public ComputerEnemyType GetStageBossType()
    {
        switch (m_id)
        {
            case "L001": return ComputerEnemyType.Paws;
            case "L002": return ComputerEnemyType.Mango;
            case "L003": return ComputerEnemyType.FireMango;
            case "L004": return ComputerEnemyType.SnowMango;
            case "L005": return ComputerEnemyType.GhostMango;

            case "L006":
            case "L007":
            case "L008": return ComputerEnemyType.Paco;

            case "L009":
            case "L010":
            case "L011": return ComputerEnemyType.Muu;

            case "L012":
            case "L013":
            case "L014": return ComputerEnemyType.Baba;

            case "L015":
            case "L016":
            case "L017": return ComputerEnemyType.PeoPeo;

            case "L018":
            case "L019":
            case "L020": return ComputerEnemyType.DoDo;

            case "L021":
            case "L022":
            case "L023": return ComputerEnemyType.Buna;

            case "L024":
            case "L025":
            case "L026": return ComputerEnemyType.Pikke;

            case "L027":
            case "L028":
            case "L029": return ComputerEnemyType.Nuru;
        }
        return ComputerEnemyType.Player;
    }

    /// <summary>
    /// Uses the same id grouping as GetStageBossType but returns localization tags. The two
    /// switches must be changed together.
    /// </summary>
    public string GetStageBossLocalizeTag()
    {
        switch (m_id)
        {
            case "L001": return "Paws";
            case "L002": return "Mango";
            case "L003": return "FirMango";
            case "L004": return "SnoMango";
            case "L005": return "GhoMango";

            case "L006":
            case "L007":
            case "L008": return "Paco";

            case "L009":
            case "L010":
            case "L011": return "Muu";

            case "L012":
            case "L013":
            case "L014": return "Baba";

            case "L015":
            case "L016":
            case "L017": return "PeoPeo";

            case "L018":
            case "L019":
            case "L020": return "DoDo";

            case "L021":
            case "L022":
            case "L023": return "Buna";

            case "L024":
            case "L025":
            case "L026": return "Pikke";

            case "L027":
            case "L028":
            case "L029": return "Nuru";
        }
        return "Player";
    }

    /// <summary>
    /// Fills the stage from one progression entry. Returns false on an unknown type or mode name,
    /// and any fields set before the failure keep their new values.
    /// </summary>
    public bool Parse(Progression progression, UnlockedStage unlockedStage, Dictionary<string, int> bonusSeeds)
    {
        try
        {
            m_type = (StageType)System.Enum.Parse(typeof(StageType), progression.type);
        }
        catch (System.Exception)
        {
            Console.LogError("Unknown type: " + progression.type);
            return false;
        }

        m_modes.Clear();
        // One unknown mode aborts the whole parse. m_modes keeps the modes parsed before it.
        foreach (string mode in progression.modes)
        {
            try
            {
                StageMode val = (StageMode)System.Enum.Parse(typeof(StageMode), mode);
                m_modes.Add(val);
            }
            catch (System.Exception)
            {
                Console.LogError("Unknown mode: " + mode);
                return false;
            }
        }

        // TryGetValue writes 0 on a miss, so m_seeds stays 0 unless a bonus id matches. For
        // example, with bonuses ["a", "b"] where only "b" is in the table, the stage takes b's
        // seeds.
        m_seeds = 0;
        foreach (string s in progression.bonuses)
            if (bonusSeeds.TryGetValue(s, out m_seeds))
                break;

        // A null record means the stage is locked.
        m_unlocked = unlockedStage != null;
        m_curWins = m_unlocked ? unlockedStage.wins : 0;
        m_tgtWins = progression.wins;
        m_name = progression.name;

        // The first two space-separated parts each lose their first character before parsing. For
        // example, "x2 y3" gives world 2 and level 3. A remainder that is not a number leaves the
        // field unchanged, and 0 or a negative number becomes -1.
        if (!string.IsNullOrEmpty(progression.level))
        {
            string[] parts = progression.level.Split(new char[] { ' ' });
            for (int i = 0; i < parts.Length; ++i)
            {
                if (i == 0)
                {
                    int world = -1;
                    if (int.TryParse(parts[i].Substring(1), out world))
                        m_world = world > 0 ? world : -1;
                }
                else if (i == 1)
                {
                    int level = -1;
                    if (int.TryParse(parts[i].Substring(1), out level))
                        m_level = level > 0 ? level : -1;
                }
            }
        }        

        return true;
    }
}

public class UnlockableItem : Unlockable
{
    public UnlockableItem(string id): base(id)
    {

    }

    /// <summary>
    /// Looks for the id in the unlocked-items list by linear search. As written it always returns
    /// true.
    /// </summary>
    public bool Parse(Progress progress)
    {
        UnlockedItem uItem = null;
        for (int j = 0; j < progress.unlockedItems.Length; ++j)
        {
            if (progress.unlockedItems[j].item == m_id)
            {
                uItem = progress.unlockedItems[j];
                break;
            }
        }

        m_unlocked = uItem != null;
        return true;
    }
}

/// <summary>
/// Holds its member stages and the distinct stage types among them.
/// </summary>
public class StagesGroup : Unlockable
{
    public List<UnlockableStage> m_stages = new List<UnlockableStage>();
    public List<StageType> m_types = new List<StageType>();
    public StagesGroup(string id): base(id)
    {
    }
}

public class PlayerProgress
{
    /// <summary>
    /// Stages are keyed by stage id, items by the unlock id including its '*', and groups by group
    /// id.
    /// </summary>
    public Dictionary<string, UnlockableStage> m_stages = new Dictionary<string, UnlockableStage>();
    public Dictionary<string, UnlockableItem> m_items = new Dictionary<string, UnlockableItem>();
    public Dictionary<string, StagesGroup> m_groups = new Dictionary<string, StagesGroup>();
    /// <summary>
    /// Stays -1 when the parameterless constructor is used.
    /// </summary>
    public int m_tutorialStep = -1;
    public PlayerProgress()
    {

    }
    public PlayerProgress(Progress progress)
    {
        m_tutorialStep = progress.tutorialStep;

        // If a bonus id appears twice, the later entry overwrites the earlier one.
        Dictionary<string, int> bonusSeeds = new Dictionary<string, int>();
        foreach (Bonus bo in progress.bonuses)
            bonusSeeds[bo.id] = bo.seeds;

        foreach (var prog in progress.progression)
        {
            UnlockableStage stage = null;
            // For a duplicate stage id, the first entry is kept and later ones are logged and
            // skipped.
            if (m_stages.TryGetValue(prog.stage, out stage) == false)
            {
                stage = new UnlockableStage(prog.stage);

                UnlockedStage unlockedStage = null;
                for (int j = 0; j < progress.unlockedStages.Length; ++j)
                {
                    if (progress.unlockedStages[j].stage == prog.stage)
                    {
                        unlockedStage = progress.unlockedStages[j];
                        break;
                    }
                }

                // A stage that fails to parse is not stored, and the check at the start of the
                // second pass also skips its unlocks.
                if (stage.Parse(prog, unlockedStage, bonusSeeds))
                {
                    m_stages[prog.stage] = stage;

                    StagesGroup grp = null;
                    // Each group is created the first time one of its stages is parsed. Its type
                    // list only gains types it does not already hold.
                    if (m_groups.TryGetValue(prog.group, out grp) == false)
                    {
                        grp = new StagesGroup(prog.group);
                        m_groups[prog.group] = grp;
                    }
                    stage.m_group = grp;
                    grp.m_stages.Add(stage);
                    if (grp.m_types.Contains(stage.m_type) == false)
                        grp.m_types.Add(stage.m_type);
                }
                else
                {
                    Console.LogError("Progress data error: \"" + prog.stage + "\" could not be parsed.");
                }
            }
            else
            {
                Console.LogError("Progress data error: \"" + prog.stage + "\" already declared.");
            }
        }

        // Second pass. Every stage now exists, so unlock ids can refer to stages in any order.
        foreach (var prog in progress.progression)
        {
            if (m_stages.ContainsKey(prog.stage) == false)
                continue;

            foreach (string unlock in prog.unlocks)
            {
                // A stage that lists itself is logged and the entry is ignored, so a stage never
                // unlocks itself.
                if (unlock == prog.stage)
                {
                    Console.LogError("Progress data error: \"" + prog.stage + "\" has an unlock loop.");
                    continue;
                }

                UnlockableStage uStg = null;
                if (m_stages.TryGetValue(unlock, out uStg))
                {
                    m_stages[prog.stage].m_unlockStages.Add(uStg);
                }
                else
                {
                    UnlockableItem uItem = null;
                    // Each unlock id that is not a stage becomes one item object, reused by every
                    // stage that unlocks it.
                    if (m_items.TryGetValue(unlock, out uItem) == false)
                    {
                        uItem = new UnlockableItem(unlock);
                        if (uItem.Parse(progress))
                        {
                            m_items[unlock] = uItem;
                        }
                        else
                        {
                            Console.LogError("Progress data error: \"" + unlock + "\" could not be parsed.");
                        }
                    }
                    m_stages[prog.stage].m_unlockItems.Add(uItem);
                }
            }
        }
    }

    /// <summary>
    /// Returns the first stage of the given type. Dictionary enumeration order is not defined, so
    /// when several stages share a type, which one is returned is not fixed.
    /// </summary>
    public UnlockableStage GetStage(StageType type)
    {
        foreach (var pair in m_groups)
        {
            foreach (var item in pair.Value.m_stages)
            {
                if (item.m_type == type)
                    return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Tries an exact world and level match first, then falls back to a stage in that world with no
    /// level. For example, a request for world 2, level 5 with no such stage returns a world 2
    /// stage whose level is -1.
    /// </summary>
    public UnlockableStage GetStage(int world, int level)
    {
        foreach (var pair in m_groups)
        {
            foreach (var item in pair.Value.m_stages)
            {
                if ((item.m_world == world) && (item.m_level == level))
                    return item;
            }
        }
        // perhaps the stage doesnt have a level, like training stages
        foreach (var pair in m_groups)
        {
            foreach (var item in pair.Value.m_stages)
            {
                if ((item.m_world == world) && (item.m_level < 0))
                    return item;
            }
        }
        return null;
    }

    /// <summary>
    /// First stage found in the given world. Like the other lookups, it walks the groups in
    /// dictionary order.
    /// </summary>
    public UnlockableStage GetStageByWorld(int world)
    {
        foreach (var pair in m_groups)
        {
            foreach (var item in pair.Value.m_stages)
            {
                if (item.m_world == world)
                    return item;
            }
        }
        return null;
    }

    /// <summary>
    /// First stage with the given level in any world, so equal level numbers in different worlds
    /// are not told apart.
    /// </summary>
    public UnlockableStage GetStageByLevel(int level)
    {
        foreach (var pair in m_groups)
        {
            foreach (var item in pair.Value.m_stages)
            {
                if ((item.m_level == level))
                    return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Walks the groups instead of m_stages. The result is the same, because every stored stage is
    /// added to a group.
    /// </summary>
    public UnlockableStage GetStageById(string id)
    {
        foreach (var pair in m_groups)
        {
            foreach (var item in pair.Value.m_stages)
            {
                if ((item.m_id == id))
                    return item;
            }
        }
        return null;
    }
}

/// <summary>
/// Board option of a stage, parsed by name from the server's progression data: items, sticker
/// bubbles, stones or flowers on the targets (as ControlTarget.SetItems/SetStickers/SetStones/SetFlower).
/// </summary>
public enum StageMode
{
    Items,
    Stickers,
    Stones,
    Flowers,
}
