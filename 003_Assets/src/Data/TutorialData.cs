namespace Data
{
    public class TutorialData : Recorded<TutorialData.Record>
    {
        public class Record
        {
            public bool isFirst = true;
            public bool isFirstRotate = true;
            public bool isFirstTimeAttack = true;
            public bool isFirstVideoAds = true;
            public bool isOpendReview;
            public bool isOpendReviewMail;
        }
    }
}
