/*
 * Categories of information, numbered implicitly from 0 in declaration order.
 */
namespace Repast.Enums
{
	public enum InformationType
	{
		Fact,
		Opinion,
		Disinformation,
		Experience,
		Report,
		Item,
		Photography,
		Assertion
	}
}
