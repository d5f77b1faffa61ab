namespace Data
{
    public class Level : Recorded<Level.Record>
    {
        #region Data
        public int num;
        public byte[][] level;
        public int width;
        public int height;
        public int blockcount;
        public byte[] index;
        public byte[] hinder;
        public bool isRotate;
        public bool isDouble;
        public bool isFake;
        public byte[] rotateIndex;
        public string author;
        #endregion

        public class Record
        {
            public bool locked = true;
            public bool isClear;
            public bool isReplaying;
            public float playTime = float.MaxValue;
            public int moveCount = int.MaxValue;
        }
    }
}
