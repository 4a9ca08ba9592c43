/*
 * Pairs SQL text with named parameter values; the constructor starts Parameters as an empty list,
 * so callers can add to it at once.
 */
using System.Collections.Generic;

namespace PelsaRix.Data.Entity
{
    public class DbEntity
    {
        public DbEntity()
        {
            Parameters = new List<KeyValuePair<string, object>>();
        }

        public string Sql { get; set; }
        public List<KeyValuePair<string, object>> Parameters { get; set; }
    }
}
