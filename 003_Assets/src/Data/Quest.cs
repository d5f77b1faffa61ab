namespace Data
{
    public class Quest : Recorded<Quest.Record>
    {
        #region Data
        public int num;
        public string title;
        public string desc;
        public string completemessage;
        public string successmethod;
        public string cleartarget;
        public string reward;
        public int rewardCount;
        public string action;
        public int updateNumber;
        #endregion

        public class Record
        {
            public bool isClear;
            public bool isRecive;
            public bool isNew = true;
            public bool isClearAnimation;
        }
    }
}
