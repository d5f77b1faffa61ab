public enum LOG_FROM
{
    STAGE_CLEAR,
    ON_PLAYING,
    DAILY_REWARD,
    CLEAR_QUEST,
}

public enum LOG_TYPE
{
    SUPPLY,
    CONSUMPTION,
}

public enum LOG_ITEM
{
    NONE,
    HINT,
}

public enum CP_Mode
{
    LINEUP,
    ROLLING,
}

public enum CP_State
{
    HIDE,
    SHOW,
}

public enum SYNC_KIND
{
    SYNC_LOAD_PURCHASE,
    SYNC_SAVE_PURCHASE,
    SYNC_LOAD_QUESTALL,
    SYNC_SAVE_QUESTALL,
    SYNC_LOAD_PACKAGE,
    SYNC_SAVE_PACKAGE,
    SYNC_LOAD_PACKAGEALL,
    SYNC_SAVE_PACKAGEALL,
    SYNC_LOAD_HINTCOUNT,
    SYNC_SAVE_HINTCOUNT,
}

public enum SYNC_MESSAGE
{
    SYNC_MESSAGE_NONE,
    SYNC_MESSAGE_COMPLETE,
    SYNC_MESSAGE_FAIL,
}

namespace PriveLio.MultiPlayer
{
    /// <summary>The commands of a match's messages.</summary>
    public enum PACKET : byte
    {
        READY,
        PLAY,
        REQFIN,
        FIN,
        REMATCH,
    }

    /// <summary>A player's answer to a rematch (sent as 1 or 2).</summary>
    public enum REMATCH
    {
        NONE,
        OK,
        CANCEL,
    }
}
