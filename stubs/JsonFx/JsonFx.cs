// Stand-in for the JsonFx library: JsonMeta.cs and JsonArgs.cs name its namespace but use nothing
// from it; the project's JSON work goes through Newtonsoft.Json (see MyFileUtils).
namespace JsonFx.Json
{
}
