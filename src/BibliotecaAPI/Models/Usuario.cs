using System.ComponentModel.DataAnnotations;

namespace BibliotecaAPI.Models
{
    /// <summary>
    /// Describes a library user, whose Prestamos collection is the inverse side of each loan's
    /// Usuario link.
    /// </summary>
    public class Usuario
    {
        [Key]
        public int Id_Usuario { get; set; }
        public string Nombre { get; set; }
        public string Apellido { get; set; }
        public DateTime Fecha_Registro { get; set; }

        public ICollection<Prestamo> Prestamos { get; set; } = new List<Prestamo>();
    }
}
