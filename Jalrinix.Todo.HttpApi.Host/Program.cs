using Jalrinix.Todo;

var builder = WebApplication.CreateBuilder(args);
builder.Host.UseAutofac();
await builder.Services.AddApplicationAsync<TodoHttpApiHostModule>();

var app = builder.Build();
// Runs module initialization, which creates the database and seeds it before requests are served.
await app.InitializeApplicationAsync();
await app.RunAsync();

public partial class Program;
