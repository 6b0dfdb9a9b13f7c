/*
 * Holds one currency row as text: its lookup name, display title, bid, ask, order and time.
 */
namespace brimetor.Models
{
	public class CurrencyModel
	{
        public string Name { get; set; }
        public string Bid { get; set; }
        public string Ask { get; set; }
        public string Order { get; set; }
        public string Time { get; set; }
        public string Title { get; set; }
    }
}
