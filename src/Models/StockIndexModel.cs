/*
 * Holds one stock index row as text, plus a display color taken from the sign of Percent.
 */
using System;

namespace brimetor.Models
{
	public class StockIndexModel
	{
        public string Name { get; set; }
        public string Last { get; set; }
        public string Change { get; set; }
        public string Percent { get; set; }
        public string Close { get; set; }
        public string Order { get; set; }
        public string Time { get; set; }
        public string Title { get; set; }

        public string Color
        {
            get
            {
                // A leading minus picks one color; everything else, including zero, gets the
                // other.
                return Percent[0].Equals('-') ? "#080" : "#C00";
            }
        }
    }
}
