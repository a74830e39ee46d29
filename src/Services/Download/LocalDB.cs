using ZalteDor.Helpers;
using ZalteDor.Models;

namespace ZalteDor.Services.Download
{
    public class Employee
    {
        public string Cpf { get; set; }
        public string Code { get; set; }
    }

    public static class LocalDB
    {
        /// <summary>The worker saved on the phone at login (ID card and user id).</summary>
        public static async Task<Employee> GetEmployeeAsync()
        {
            var user = await SqliteService.GetFirstOrDefaultAsync<UserModel>() ?? Settings.User;
            return new Employee { Cpf = user.IdCard, Code = user.Id_User };
        }
    }
}
