/*
 * Describes a loan linking one Libro and one Usuario through foreign keys. Devuelto separates
 * active loans from returned ones, and Fecha_Prestamo drives the overdue query.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BibliotecaAPI.Models
{
    public class Prestamo
    {
        [Key]
        public int Id_Prestamo { get; set; }

        /// <summary>
        /// The attribute names the Libro navigation property below, making Id_Libro its key column.
        /// </summary>
        [ForeignKey("Libro")]
        public int Id_Libro { get; set; }

        [ForeignKey("Usuario")]
        public int Id_Usuario { get; set; }

        public DateTime Fecha_Prestamo { get; set; }
        public bool Devuelto { get; set; }

        public Libro Libro { get; set; }
        public Usuario Usuario { get; set; }
    }
}
