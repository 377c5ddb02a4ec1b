/*
 * Entity Framework Core context over a SQLite file named users.db in the shared settings folder,
 * exposing stored users.
 */
using Microsoft.EntityFrameworkCore;
using FenroDor.Helpers;

namespace FenroDor.Model
{
    public class FenleBexDbContext : DbContext
    {
        public DbSet<User> Users { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsbuilder)
        {
            optionsbuilder.UseSqlite("Filename="+Helper.SETTINGS_FOLDER_PATH+ "\\users.db");
        }
    }
}
