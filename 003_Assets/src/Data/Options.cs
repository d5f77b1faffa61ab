namespace Data
{
    public class Options : Recorded<Options.Record>
    {
        public class Record
        {
            public bool bgm = true;
            public bool sfx = true;
            public bool notice = true;
            public bool conserveBattery;
            public string currentVersion = string.Empty;
            public string quickPackageName = string.Empty;
            public int quickLevelIndex;
        }
    }
}
