/*
 * Lists and creates users under api/Usuarios, and each action opens and disposes its own
 * BibliotecaContext.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using BibliotecaAPI.Data;
using BibliotecaAPI.Models;

namespace BibliotecaAPI.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class UsuariosController : ControllerBase
    {
        // GET: api/Usuarios
        [HttpGet]
        public async Task<ActionResult<IEnumerable<Usuario>>> GetUsuarios()
        {
            using (var context = new BibliotecaContext())
            {
                return await context.Usuarios.ToListAsync();
            }
        }

        // POST: api/Usuarios
        [HttpPost]
        public async Task<ActionResult<Usuario>> PostUsuario(Usuario usuario)
        {
            using (var context = new BibliotecaContext())
            {
                context.Usuarios.Add(usuario);
                // The save assigns the generated Id_Usuario used on the next line.
                await context.SaveChangesAsync();

                // The 201 response points at the GetUsuarios route and returns the created user in
                // the body.
                return CreatedAtAction(nameof(GetUsuarios), new { id = usuario.Id_Usuario }, usuario);
            }
        }
    }
}
