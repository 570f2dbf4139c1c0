// Stand-in for the product's back end, which can't be had here. Runs it alone:
//   dotnet run --project stubs/Backend -- --urls http://127.0.0.1:5080
namespace Backend;

public static class Program
{
    public static void Main(string[] args) => BackendApp.Build(args).Run();
}
