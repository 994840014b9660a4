/*
 * Contract letting a component adjust an ASP.NET Core web host builder.
 */
using Microsoft.AspNetCore.Hosting;

namespace BELLAREN.Infrastructure.AspNetCore;

public interface IWebHostBuilderInitializer
{
    void InitializeWebHostBuilder(IWebHostBuilder builder);
}
