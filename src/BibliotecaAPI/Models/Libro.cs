/*
 * Describes a book row, whose Copias_Disponibles counter is lowered and raised by loan creation
 * and return. Prestamos is the inverse side of each loan's Libro link.
 */
using System.ComponentModel.DataAnnotations;

namespace BibliotecaAPI.Models
{
    public class Libro
    {
        [Key]
        public int Id_Libro { get; set; }
        public string Titulo { get; set; }
        public string Autor { get; set; }
        public string ISBN { get; set; }
        public int Ano { get; set; }
        public string Categoria { get; set; }
        public int Copias_Disponibles { get; set; }

        /// <summary>
        /// The collection is initialized so code can add to it without a null check.
        /// </summary>
        public ICollection<Prestamo> Prestamos { get; set; } = new List<Prestamo>();
    }
}
