using System;

namespace PelsaRix.Data.Entity
{
    /// <summary>
    /// In-memory shape of one row of the limit table described below, one row per TypeModel.
    /// </summary>
    public class LimitDbEntity
    {
        /*
        
            [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
            [TypeModel] VARCHAR(50) NOT NULL,
            [DailyCount] INTEGER NOT NULL, 
            [MonthlyCount] INTEGER NOT NULL,
            [DailyDate] DATE NOT NULL,
            [MonthlyDate] DATE NOT NULL
        */
        public string TypeModel { get; set; }
        public int DailyCount { get; set; }
        public int MonthlyCount { get; set; }
        /// <summary>
        /// DailyDate and MonthlyDate record the period that DailyCount and MonthlyCount belong to.
        /// </summary>
        public DateTime DailyDate { get; set; }
        public DateTime MonthlyDate { get; set; }
    }
}
