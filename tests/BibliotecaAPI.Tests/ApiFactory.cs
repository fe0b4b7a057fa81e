/*
 * Provides the shared test host and two helpers that create rows through the public API. xUnit
 * builds one ApiFactory for the "api" collection, so every test class in it talks to the same
 * running program and the same data.
 */
using System.Net;
using System.Net.Http.Json;
using BibliotecaAPI.Models;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace BibliotecaAPI.Tests
{
    // El programa real sobre un biblioteca.db vacío, compartido por todas las pruebas de la colección "api"
    public class ApiFactory : WebApplicationFactory<Program>
    {
        public ApiFactory()
        {
            // Runs before the host starts. File.Delete does not throw when the file is absent, and
            // the relative name resolves against the test's working directory.
            File.Delete("biblioteca.db");
        }

        public static async Task<Libro> CrearLibro(HttpClient client, int copias)
        {
            var respuesta = await client.PostAsJsonAsync("api/Libros", new Libro { Titulo = "Rayuela", Autor = "Cortázar", Copias_Disponibles = copias });
            Assert.Equal(HttpStatusCode.Created, respuesta.StatusCode);
            return await respuesta.Content.ReadFromJsonAsync<Libro>();
        }

        public static async Task<Usuario> CrearUsuario(HttpClient client)
        {
            var respuesta = await client.PostAsJsonAsync("api/Usuarios", new Usuario { Nombre = "Ana", Apellido = "Pérez" });
            Assert.Equal(HttpStatusCode.Created, respuesta.StatusCode);
            return await respuesta.Content.ReadFromJsonAsync<Usuario>();
        }
    }

    [CollectionDefinition("api")]
    public class ApiCollection : ICollectionFixture<ApiFactory>
    {
    }
}
