using System.Net;
using System.Threading.Tasks;
using FenroDor.Model;
using Xunit;

namespace FenroDor.Tests
{
    [Collection("BackEnd")]
    public class UserSettingsTests
    {
        private const string API = "fenlebex/api/usersettings/";
        private readonly BackEndFactory mFactory;

        public UserSettingsTests(BackEndFactory factory)
        {
            mFactory = factory;
        }

        [Fact]
        public async Task StartsAndListsNoUsersOnEmptyDatabase()
        {
            var client = mFactory.CreateClient();
            using (var db = new FenleBexDbContext())
            {
                db.Database.EnsureDeleted();
            }

            var response = await client.GetAsync(API + "userdata/users");

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("[]", await response.Content.ReadAsStringAsync());
        }
    }
}
