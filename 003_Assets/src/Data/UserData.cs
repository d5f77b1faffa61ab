namespace Data
{
    public class UserData : Recorded<UserData.Record>
    {
        public class Record
        {
            public bool isFirstVersion;
            public bool isRotateLocked = true;
            public bool isDailyLocked = true;
            public bool isFirstOpenedRotate = true;
            public int allMoveCount;
            public int dailyClearCount;
            public int multiPlayWinCount;
            public int multiPlayLoseCount;
        }
    }
}
