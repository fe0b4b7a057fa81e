/*
 * Exposes HTTP endpoints for library loans over the injected EF Core context: creating a loan,
 * registering its return, and listing active, overdue and per-user loans. Creating a loan
 * decrements the book's Copias_Disponibles and returning it increments it, so the count follows
 * the Devuelto flag. The list endpoints only read, eagerly loading Libro, plus Usuario for the
 * active and overdue lists, so the returned loans carry them.
 */
using Microsoft.AspNetCore.Mvc;
using BibliotecaAPI.Data;
using BibliotecaAPI.Models;
using Microsoft.EntityFrameworkCore;

namespace BibliotecaAPI.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class PrestamosController : ControllerBase
    {
        private readonly BibliotecaContext _context;
        public PrestamosController(BibliotecaContext context) { _context = context; }

        [HttpPost("crear")]
        public async Task<ActionResult<Prestamo>> CrearPrestamo(Prestamo prestamo)
{
    // 1. Verificar cuántos préstamos activos tiene este usuario
    var prestamosActivos = await _context.Prestamos
        .Where(p => p.Id_Usuario == prestamo.Id_Usuario && p.Devuelto == false)
        .CountAsync();

    // A user may hold at most three loans with Devuelto false; the fourth request is rejected
    // before the book is looked up.
    if (prestamosActivos >= 3)
        return BadRequest("El usuario ya tiene 3 préstamos activos. Debe devolver al menos uno antes de realizar un nuevo préstamo.");

    // 2. Verificar disponibilidad del libro
    var libro = await _context.Libros.FindAsync(prestamo.Id_Libro);
    // A missing book and a book with no copies left both get the same rejection.
    if (libro == null || libro.Copias_Disponibles <= 0) 
        return BadRequest("Libro no disponible.");

    // 3. Proceder con el préstamo
    libro.Copias_Disponibles--;
    prestamo.Fecha_Prestamo = DateTime.Now;
    prestamo.Devuelto = false;
    _context.Prestamos.Add(prestamo);
    
    await _context.SaveChangesAsync();
    return Ok(prestamo);
}

        [HttpPut("devolver/{id}")]
        public async Task<IActionResult> RegistrarDevolucion(int id)
        {
            // Libro is loaded here because the return step increments its copy count.
            var prestamo = await _context.Prestamos.Include(p => p.Libro).FirstOrDefaultAsync(p => p.Id_Prestamo == id);
            if (prestamo == null) return NotFound();
            // Rejecting a second return stops the same loan from adding a copy twice.
            if (prestamo.Devuelto) return BadRequest("Este préstamo ya fue devuelto.");

            prestamo.Devuelto = true;
            prestamo.Libro.Copias_Disponibles++;
            await _context.SaveChangesAsync();
            return Ok("Devolución registrada con éxito.");
        }

        [HttpGet("activos")]
public async Task<ActionResult<IEnumerable<Prestamo>>> GetActivos()
{
    var activos = await _context.Prestamos
        .Include(p => p.Libro)
        .Include(p => p.Usuario)
        .Where(p => !p.Devuelto) // Solo préstamos donde la devolución es falsa
        .ToListAsync();
    return activos;
}

        [HttpGet("vencidos")]
public async Task<ActionResult<IEnumerable<Prestamo>>> GetVencidos()
{
    var hoy = DateTime.Now;
    const int limitePrestamo = 10;

    var vencidos = await _context.Prestamos
        .Include(p => p.Libro)
        .Include(p => p.Usuario)
        .Where(p => p.Devuelto == false && p.Fecha_Prestamo < hoy.AddDays(-limitePrestamo))
        .ToListAsync();
    return vencidos;
}

[HttpGet("historial/{usuarioId}")]
public async Task<ActionResult<IEnumerable<Prestamo>>> GetHistorialUsuario(int usuarioId)
{
    // Returned and active loans are both included, with the book but not the user.
    var historial = await _context.Prestamos
        .Include(p => p.Libro)
        .Where(p => p.Id_Usuario == usuarioId)
        .ToListAsync();

    return historial;
}

    }
}
