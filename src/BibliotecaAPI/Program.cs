using System.Text.Json.Serialization;
using BibliotecaAPI.Data;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddDbContext<BibliotecaContext>();
builder.Services.AddControllers()
    .AddJsonOptions(options => options.JsonSerializerOptions.ReferenceHandler = ReferenceHandler.IgnoreCycles);

var app = builder.Build();

// Crear el esquema de la base de datos si no existe
using (var context = new BibliotecaContext())
{
    // This runs before any request is served. It creates the schema only when the database is
    // absent and applies no migrations.
    context.Database.EnsureCreated();
}

app.MapControllers();

app.Run();
