/*
 * Exposes create, read, update and delete endpoints for the Libros table under api/Libros. Every
 * action builds its own BibliotecaContext and disposes it before returning, so requests share no
 * state and no tracked entities. Lookups go through the primary key Id_Libro, and a missing row
 * becomes a 404 response. Writes are persisted with a single SaveChangesAsync call per request.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using BibliotecaAPI.Data;   
using BibliotecaAPI.Models; 

namespace BibliotecaAPI.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class LibrosController : ControllerBase
    {
        // GET: api/Libros
        [HttpGet]
        public async Task<ActionResult<IEnumerable<Libro>>> GetLibros()
        {
            // The context is disposed when the using block ends, but ToListAsync has already
            // materialized every row into the list that is returned.
            using (var context = new BibliotecaContext())
            {
                return await context.Libros.ToListAsync();
            }
        }

        // GET: api/Libros/5
        [HttpGet("{id}")]
        public async Task<ActionResult<Libro>> GetLibro(int id)
        {
            using (var context = new BibliotecaContext())
            {
                // FindAsync searches by the key Id_Libro and yields null when no row matches,
                // which the check below turns into a 404.
                var libro = await context.Libros.FindAsync(id);

                if (libro == null)
                {
                    return NotFound();
                }

                // The implicit conversion to ActionResult<Libro> produces a 200 response with the
                // entity as its body.
                return libro;
            }
        }

        // POST: api/Libros
        [HttpPost]
        public async Task<ActionResult<Libro>> PostLibro(Libro libro)
        {
            using (var context = new BibliotecaContext())
            {
                context.Libros.Add(libro);
                // Saving writes the database-generated key back into libro.Id_Libro, which the
                // Location value on the next line depends on.
                await context.SaveChangesAsync();

                return CreatedAtAction(nameof(GetLibro), new { id = libro.Id_Libro }, libro);
            }
        }

        // PUT: api/Libros/5
        [HttpPut("{id}")]
        public async Task<IActionResult> PutLibro(int id, Libro libro)
        {
            // The route id and the body id must agree, so PUT api/Libros/5 with Id_Libro 6 returns
            // 400 before the database is touched.
            if (id != libro.Id_Libro)
            {
                return BadRequest();
            }

            using (var context = new BibliotecaContext())
            {
                // Marking the detached entity as Modified updates every column from the request
                // body without loading the row first.
                context.Entry(libro).State = EntityState.Modified;

                try
                {
                    await context.SaveChangesAsync();
                }
                catch (DbUpdateConcurrencyException)
                {
                    // EF Core raises this exception when the update affects no rows; if the id no
                    // longer exists the response is 404, otherwise the error is rethrown.
                    if (!context.Libros.Any(e => e.Id_Libro == id))
                    {
                        return NotFound();
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            return NoContent();
        }

        // DELETE: api/Libros/5
        [HttpDelete("{id}")]
        public async Task<IActionResult> DeleteLibro(int id)
        {
            using (var context = new BibliotecaContext())
            {
                // The row must be loaded and tracked before Remove can delete it, and a missing id
                // ends as a 404.
                var libro = await context.Libros.FindAsync(id);
                if (libro == null)
                {
                    return NotFound();
                }

                context.Libros.Remove(libro);
                await context.SaveChangesAsync();
            }

            return NoContent();
        }
    }
}
