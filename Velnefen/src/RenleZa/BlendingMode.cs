/*
 * Blending choices; only Normal is defined.
 */
namespace RenleZa
{
	public enum BlendingMode
	{
		Normal
	}
}
