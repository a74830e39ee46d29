/*
 * Holds an anomaly text and its date, both kept as strings and set through the constructor.
 */
namespace ZalteDor.Services.Speech.Models
{
    public class AnomalieModel
    {
        public AnomalieModel(string anomalie, string date)
        {
            Anomalie = anomalie;
            Date = date;
        }

        public string Anomalie { get; set; }
        public string Date { get; set; }
    }
}
