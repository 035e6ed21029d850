/*
 * Kinds of source, numbered implicitly from 0 (Interview) to 8 (Other).
 */
namespace Repast.Enums
{
	public enum SourceType
	{
		Interview,
		Book,
		Article,
		Website,
		Item,
		Image,
		Report,
		Opinion,
		Other
	}
}
