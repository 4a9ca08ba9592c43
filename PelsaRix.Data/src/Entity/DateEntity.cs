/*
 * Holds the last refresh time for each content kind. GetDates fills it from tblDates and leaves
 * any key it lacks at DateTime.MinValue.
 */
using System;

namespace PelsaRix.Data.Entity
{
   public class DateEntity
    {
        public DateTime CategoryDate { get; set; }
        public DateTime IconDate { get; set; }
        public DateTime ThemeDate { get; set; }
        public DateTime TemplateDate { get; set; }
        public DateTime SmartDate { get; set; }
        public DateTime VectorDate { get; set; }
        public DateTime ExceedDate { get; set; }
    }
}
