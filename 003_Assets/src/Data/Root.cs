namespace Data
{
    public class Root
    {
        #region Data
        public Options options;
        public TutorialData tutorialdata;
        public UserData userdata;
        public Package[] packages;
        public Quest[] quests;
        public Package[] multipackages;
        #endregion

        // Where the player is; not part of the data file.
        public Package currentPackage;
        public Level currentLevel;

        /// <summary>A star is a cleared level of any package.</summary>
        public int StarCount()
        {
            int stars = 0;
            foreach (Package package in packages)
            {
                stars += package.ClearCount();
            }
            return stars;
        }

        /// <summary>Cleared packages (crowns).</summary>
        public int PackageClearCount()
        {
            return System.Array.FindAll(packages, package => package.record.isClear).Length;
        }

        public int QuestClearCount()
        {
            return System.Array.FindAll(quests, quest => quest.record.isClear).Length;
        }

        internal void LoadContext()
        {
            options.LoadContext();
            tutorialdata.LoadContext();
            userdata.LoadContext();
            foreach (Package package in System.Linq.Enumerable.Concat(packages, multipackages))
            {
                package.LoadContext();
                foreach (Level level in package.levels)
                {
                    level.LoadContext();
                }
            }
            foreach (Quest quest in quests)
            {
                quest.LoadContext();
            }
        }
    }
}
