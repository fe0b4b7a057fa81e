/*
 * Tests the loan workflow through api/Prestamos. Lending lowers a book's available copies,
 * returning raises them, and requests that break a limit are refused without touching stock.
 * Prestar sends only the two ids, PrestarOk insists on 200 and reads the loan back, and Copias
 * re-reads the book after each step. PrestamosVencidos also edits a loan directly through
 * BibliotecaContext, which relies on the test process and the server sharing one database.
 */
using System.Net;
using System.Net.Http.Json;
using BibliotecaAPI.Data;
using BibliotecaAPI.Models;
using Xunit;

namespace BibliotecaAPI.Tests
{
    [Collection("api")]
    public class PrestamosTests
    {
        private readonly HttpClient _client;

        public PrestamosTests(ApiFactory factory)
        {
            _client = factory.CreateClient();
        }

        private Task<HttpResponseMessage> Prestar(Libro libro, Usuario usuario)
        {
            // The body is an anonymous object carrying only the two ids, not full Libro or Usuario
            // entities.
            return _client.PostAsJsonAsync("api/Prestamos/crear", new { id_Libro = libro.Id_Libro, id_Usuario = usuario.Id_Usuario });
        }

        private async Task<Prestamo> PrestarOk(Libro libro, Usuario usuario)
        {
            var respuesta = await Prestar(libro, usuario);
            Assert.Equal(HttpStatusCode.OK, respuesta.StatusCode);
            return await respuesta.Content.ReadFromJsonAsync<Prestamo>();
        }

        private async Task<int> Copias(Libro libro)
        {
            return (await _client.GetFromJsonAsync<Libro>($"api/Libros/{libro.Id_Libro}")).Copias_Disponibles;
        }

        [Fact]
        public async Task PrestarLibro()
        {
            var libro = await ApiFactory.CrearLibro(_client, 2);

            var prestamo = await PrestarOk(libro, await ApiFactory.CrearUsuario(_client));

            Assert.Equal(libro.Id_Libro, prestamo.Libro.Id_Libro);
            Assert.False(prestamo.Devuelto);
            // The server stamps the date. The upper bound is read after the response arrives, and
            // the minute of slack covers the gap between the two clock reads.
            Assert.InRange(prestamo.Fecha_Prestamo, DateTime.Now.AddMinutes(-1), DateTime.Now);
            Assert.Equal(1, await Copias(libro));
        }

        [Fact]
        public async Task PrestamoRechazado()
        {
            var usuario = await ApiFactory.CrearUsuario(_client);
            var libro = await ApiFactory.CrearLibro(_client, 4);
            // With 4 copies, three loans to the same user leave 1 copy.
            for (var i = 0; i < 3; i++)
            {
                await PrestarOk(libro, usuario);
            }

            // The fourth request fails although a copy remains, so the refusal comes from the
            // user's three active loans. Stock staying at 1 shows the rejected loan changed
            // nothing.
            Assert.Equal(HttpStatusCode.BadRequest, (await Prestar(libro, usuario)).StatusCode);
            Assert.Equal(1, await Copias(libro));

            // A new user with no loans ensures the next refusal can only come from the book having
            // 0 copies.
            var otro = await ApiFactory.CrearUsuario(_client);
            Assert.Equal(HttpStatusCode.BadRequest, (await Prestar(await ApiFactory.CrearLibro(_client, 0), otro)).StatusCode);
            // An unknown book id yields 400 here, not 404.
            Assert.Equal(HttpStatusCode.BadRequest, (await Prestar(new Libro { Id_Libro = 999999 }, otro)).StatusCode);
        }

        [Fact]
        public async Task DevolverPrestamo()
        {
            var libro = await ApiFactory.CrearLibro(_client, 1);
            var prestamo = await PrestarOk(libro, await ApiFactory.CrearUsuario(_client));
            Assert.Equal(0, await Copias(libro));

            Assert.Equal(HttpStatusCode.OK, (await _client.PutAsync($"api/Prestamos/devolver/{prestamo.Id_Prestamo}", null)).StatusCode);
            Assert.Equal(1, await Copias(libro));
            // Returning the same loan twice must be refused and must not add a second copy back,
            // so stock stays at 1.
            Assert.Equal(HttpStatusCode.BadRequest, (await _client.PutAsync($"api/Prestamos/devolver/{prestamo.Id_Prestamo}", null)).StatusCode);
            Assert.Equal(1, await Copias(libro));
            // Only an unknown loan id gives 404; an already returned one gives 400.
            Assert.Equal(HttpStatusCode.NotFound, (await _client.PutAsync("api/Prestamos/devolver/999999", null)).StatusCode);
        }

        [Fact]
        public async Task PrestamosActivos()
        {
            var libro = await ApiFactory.CrearLibro(_client, 2);
            var usuario = await ApiFactory.CrearUsuario(_client);
            var activo = await PrestarOk(libro, usuario);
            var devuelto = await PrestarOk(libro, usuario);
            await _client.PutAsync($"api/Prestamos/devolver/{devuelto.Id_Prestamo}", null);

            var activos = await _client.GetFromJsonAsync<List<Prestamo>>("api/Prestamos/activos");

            Assert.Contains(activos, p => p.Id_Prestamo == activo.Id_Prestamo && p.Libro.Id_Libro == libro.Id_Libro && p.Usuario.Id_Usuario == usuario.Id_Usuario);
            Assert.DoesNotContain(activos, p => p.Id_Prestamo == devuelto.Id_Prestamo);
        }

        [Fact]
        public async Task PrestamosVencidos()
        {
            var libro = await ApiFactory.CrearLibro(_client, 2);
            var usuario = await ApiFactory.CrearUsuario(_client);
            var vencido = await PrestarOk(libro, usuario);
            var reciente = await PrestarOk(libro, usuario);
            using (var context = new BibliotecaContext())
            {
                // Find returns a tracked entity, so SaveChanges backdates this loan by 11 days.
                // The test expects that loan to count as overdue and one made just now not to.
                context.Prestamos.Find(vencido.Id_Prestamo).Fecha_Prestamo = DateTime.Now.AddDays(-11);
                context.SaveChanges();
            }

            var vencidos = await _client.GetFromJsonAsync<List<Prestamo>>("api/Prestamos/vencidos");

            Assert.Contains(vencidos, p => p.Id_Prestamo == vencido.Id_Prestamo && p.Libro.Id_Libro == libro.Id_Libro);
            Assert.DoesNotContain(vencidos, p => p.Id_Prestamo == reciente.Id_Prestamo);
        }

        [Fact]
        public async Task HistorialDeUsuario()
        {
            // Three copies cover the returned loan, the active one and another user's loan. Stock
            // goes 3, 2, 3, 2, 1.
            var libro = await ApiFactory.CrearLibro(_client, 3);
            var usuario = await ApiFactory.CrearUsuario(_client);
            var devuelto = await PrestarOk(libro, usuario);
            await _client.PutAsync($"api/Prestamos/devolver/{devuelto.Id_Prestamo}", null);
            var activo = await PrestarOk(libro, usuario);
            await PrestarOk(libro, await ApiFactory.CrearUsuario(_client));

            var historial = await _client.GetFromJsonAsync<List<Prestamo>>($"api/Prestamos/historial/{usuario.Id_Usuario}");

            // Order sorts the ids ascending, so the expected array relies on devuelto, created
            // first, having the lower id. The other user's loan must be absent.
            Assert.Equal(new[] { devuelto.Id_Prestamo, activo.Id_Prestamo }, historial.Select(p => p.Id_Prestamo).Order());
            Assert.All(historial, p => Assert.Equal(libro.Id_Libro, p.Libro.Id_Libro));
        }
    }
}
