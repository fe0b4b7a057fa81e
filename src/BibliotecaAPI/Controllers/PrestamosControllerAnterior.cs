/*
 * Handles loans under api/Prestamos and keeps each book's Copias_Disponibles in step with them.
 * Creating a loan lowers the book's count, and registering a return raises it, with each change
 * saved together with the loan in one SaveChangesAsync call. The read endpoints filter loans by
 * Devuelto, by age, or by Id_Usuario.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using BibliotecaAPI.Data;
using BibliotecaAPI.Models;

namespace BibliotecaAPI.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class PrestamosController : ControllerBase
    {
        // POST: api/Prestamos/crear
        [HttpPost("crear")]
        public async Task<ActionResult<Prestamo>> CrearPrestamo(Prestamo prestamo)
        {
            using (var context = new BibliotecaContext())
            {
                // Verificar si hay copias disponibles
                var libro = await context.Libros.FindAsync(prestamo.Id_Libro);
                // A missing book and a book with zero copies both produce the same 400 message.
                if (libro == null || libro.Copias_Disponibles <= 0)
                {
                    return BadRequest("No hay copias disponibles del libro.");
                }

                // Crear el préstamo
                libro.Copias_Disponibles -= 1;
                // The lowered count on the tracked libro and the new loan go out in the save
                // below, so a book with 3 copies ends at 2 once the loan is stored.
                context.Prestamos.Add(prestamo);
                await context.SaveChangesAsync();

                // The 201 response carries the new Id_Prestamo, which is generated during the save
                // above.
                return CreatedAtAction(nameof(CrearPrestamo), new { id = prestamo.Id_Prestamo }, prestamo);
            }
        }

        // PUT: api/Prestamos/devolver/{id}
        [HttpPut("devolver/{id}")]
        public async Task<IActionResult> RegistrarDevolucion(int id)
        {
            using (var context = new BibliotecaContext())
            {
                var prestamo = await context.Prestamos.FindAsync(id);
                // Rejecting loans already marked Devuelto stops a second return from raising the
                // copy count again.
                if (prestamo == null || prestamo.Devuelto)
                {
                    return BadRequest("Préstamo no encontrado o ya devuelto.");
                }

                prestamo.Devuelto = true;

                // Incrementar copias disponibles del libro
                var libro = await context.Libros.FindAsync(prestamo.Id_Libro);
                // If the book row is gone, the loan is still marked returned, but no count
                // changes.
                if (libro != null)
                {
                    libro.Copias_Disponibles += 1;
                }

                // One save persists both the Devuelto flag and the incremented copy count.
                await context.SaveChangesAsync();
                return NoContent();
            }
        }

        // GET: api/Prestamos/activos
        [HttpGet("activos")]
        public async Task<ActionResult<IEnumerable<Prestamo>>> GetActivos()
        {
            using (var context = new BibliotecaContext())
            {
                // A loan counts as active only while Devuelto is false.
                return await context.Prestamos.Where(p => !p.Devuelto).ToListAsync();
            }
        }

        // GET: api/Prestamos/vencidos
        [HttpGet("vencidos")]
        public async Task<ActionResult<IEnumerable<Prestamo>>> GetVencidos()
        {
            using (var context = new BibliotecaContext())
            {
                // The cutoff is the current local time minus 30 days, and the comparison is
                // strict, so an unreturned loan 31 days old is listed and one 29 days old is not.
                DateTime fechaVencimiento = DateTime.Now.AddDays(-30); // Ejemplo: Fecha de vencimiento de 30 días
                return await context.Prestamos
                    .Where(p => !p.Devuelto && p.Fecha_Prestamo < fechaVencimiento)
                    .ToListAsync();
            }
        }

        // GET: api/Prestamos/historial/{usuarioId}
        [HttpGet("historial/{usuarioId}")]
        public async Task<ActionResult<IEnumerable<Prestamo>>> GetHistorialUsuario(int usuarioId)
        {
            using (var context = new BibliotecaContext())
            {
                // An unknown usuarioId yields an empty list rather than a 404.
                return await context.Prestamos
                    .Where(p => p.Id_Usuario == usuarioId)
                    .ToListAsync();
            }
        }
    }
}
