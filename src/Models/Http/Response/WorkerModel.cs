/*
 * Employee entry with an integer Id, a Name and a Shift string. FillUserModel fills
 * SettingsManager.Workers with these from the login options.
 */
namespace ZalteDor.Models.Http.Response
{
    public class WorkerModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Shift { get; set; }
        public WorkerModel()
        {
        }
    }
}
