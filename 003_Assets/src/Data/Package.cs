namespace Data
{
    public class Package : Recorded<Package.Record>
    {
        #region Data
        public string name;
        public string display;
        public string desc;
        public string unLockCondition;
        public string unLockTarget;
        public string iap;
        public string achieveKey;
        public bool isRotateMode;
        public int updateNumber;
        public bool isDaily;
        public Level[] levels;
        #endregion

        public class Record
        {
            public bool isLocked = true;
            public bool isNew = true;
            public bool isNewUnlock;
            public bool isUnlockAnimation;
            public bool isClear;
            public bool isClearAnimation;
            public bool isAchieveRegist;
            public int page;
        }

        /// <summary>Cleared levels among the first <paramref name="count"/> levels (all levels when negative).</summary>
        public int ClearCount(int count = -1)
        {
            int end = count < 0 ? levels.Length : System.Math.Min(count, levels.Length);
            int clear = 0;
            for (int i = 0; i < end; i++)
            {
                if (levels[i].record.isClear)
                {
                    clear++;
                }
            }
            return clear;
        }
    }
}
