/*
 * Kinds of hosting site, as reported by an engine's GetHosterType.
 */
namespace TinyDownloader.Sites
{
	enum HosterType
	{
		Video,
		Adult,
		File
	}
}
