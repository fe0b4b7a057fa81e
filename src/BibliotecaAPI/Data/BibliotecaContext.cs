/*
 * Maps the Libros, Usuarios and Prestamos sets to a SQLite file. Because OnConfiguring supplies
 * the provider, the controllers can build the context with a plain new.
 */
using Microsoft.EntityFrameworkCore;
using BibliotecaAPI.Models;

namespace BibliotecaAPI.Data
{
    public class BibliotecaContext : DbContext
    {
        public DbSet<Libro> Libros { get; set; }
        public DbSet<Usuario> Usuarios { get; set; }
        public DbSet<Prestamo> Prestamos { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // A relative Data Source resolves against the process's working directory.
            optionsBuilder.UseSqlite("Data Source=biblioteca.db");
        }
    }
}
