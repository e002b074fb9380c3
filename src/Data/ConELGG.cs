/*
 * Entity Framework context exposing providers and games as queryable sets, mapping both entity
 * types to fixed table names during model building.
 */
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using ELGGAPI.Models;
namespace ELGGAPI.Data
{
    public class ConELGG : System.Data.Entity.DbContext
    {
        public DbSet<Provider> my_gameprovider { get; set; }
        public DbSet<Games> My_Games { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Entity<Provider>().ToTable("my_gameprovider" );
            // The mapping ignores the My_Games property name; queries on that set use this table.
            modelBuilder.Entity<Games>().ToTable("my_game");
        }
    }
}
