// Stand-in for the outside HtmlRenderer library (not served by any registry here): only the RRect
// type that src/TheArtOfDev names in a delegate signature. Nothing reads its members.
namespace TheArtOfDev.HtmlRenderer.Adapters.Entities
{
    public struct RRect
    {
    }
}
