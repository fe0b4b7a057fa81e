/*
 * Drives the book and user endpoints over HTTP against the shared host. Each test creates its own
 * book or user with the factory helpers, then checks the returned data and the status codes for
 * the success, mismatch and not-found paths. Other tests add rows to the same database, so list
 * checks look for the created id instead of counting rows.
 */
using System.Net;
using System.Net.Http.Json;
using BibliotecaAPI.Models;
using Xunit;

namespace BibliotecaAPI.Tests
{
    [Collection("api")]
    public class LibrosUsuariosTests
    {
        private readonly HttpClient _client;

        public LibrosUsuariosTests(ApiFactory factory)
        {
            // xUnit builds a new instance for each test, so each test gets its own client to the
            // one shared server.
            _client = factory.CreateClient();
        }

        [Fact]
        public async Task ListarLibros()
        {
            var libro = await ApiFactory.CrearLibro(_client, 1);

            var libros = await _client.GetFromJsonAsync<List<Libro>>("api/Libros");
            Assert.Contains(libros, l => l.Id_Libro == libro.Id_Libro);
        }

        [Fact]
        public async Task AgregarYObtenerLibro()
        {
            var libro = await ApiFactory.CrearLibro(_client, 2);

            var leido = await _client.GetFromJsonAsync<Libro>($"api/Libros/{libro.Id_Libro}");
            Assert.Equal("Rayuela", leido.Titulo);
            Assert.Equal(2, leido.Copias_Disponibles);
            // Id 999999 is assumed never to be assigned in a freshly created database.
            Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync("api/Libros/999999")).StatusCode);
        }

        [Fact]
        public async Task ActualizarLibro()
        {
            var libro = await ApiFactory.CrearLibro(_client, 1);
            libro.Titulo = "Ficciones";

            Assert.Equal(HttpStatusCode.NoContent, (await _client.PutAsJsonAsync($"api/Libros/{libro.Id_Libro}", libro)).StatusCode);
            Assert.Equal("Ficciones", (await _client.GetFromJsonAsync<Libro>($"api/Libros/{libro.Id_Libro}")).Titulo);
            // The route id is one above the body id. The test expects 400 whether or not a book
            // with that id exists.
            Assert.Equal(HttpStatusCode.BadRequest, (await _client.PutAsJsonAsync($"api/Libros/{libro.Id_Libro + 1}", libro)).StatusCode);

            // Making the body id match the route gets past the mismatch check, so the 404 comes
            // from the missing row.
            libro.Id_Libro = 999999;
            Assert.Equal(HttpStatusCode.NotFound, (await _client.PutAsJsonAsync("api/Libros/999999", libro)).StatusCode);
        }

        [Fact]
        public async Task EliminarLibro()
        {
            var libro = await ApiFactory.CrearLibro(_client, 1);

            Assert.Equal(HttpStatusCode.NoContent, (await _client.DeleteAsync($"api/Libros/{libro.Id_Libro}")).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync($"api/Libros/{libro.Id_Libro}")).StatusCode);
            // A second delete of the same id must report 404 rather than succeed again.
            Assert.Equal(HttpStatusCode.NotFound, (await _client.DeleteAsync($"api/Libros/{libro.Id_Libro}")).StatusCode);
        }

        [Fact]
        public async Task RegistrarYListarUsuarios()
        {
            var usuario = await ApiFactory.CrearUsuario(_client);

            var usuarios = await _client.GetFromJsonAsync<List<Usuario>>("api/Usuarios");
            Assert.Contains(usuarios, u => u.Id_Usuario == usuario.Id_Usuario && u.Nombre == "Ana");
        }
    }
}
