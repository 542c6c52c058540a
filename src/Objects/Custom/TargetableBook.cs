/*
 * Marks an object as a book target that shows the book pointer and accepts only the book tool.
 */
using Flutter.Enums;
using Flutter.Interaction;

namespace Flutter.Objects.Custom
{
	/// <summary>
	/// Book specific inheriting from TargetableObjectBase
	/// </summary>
	public class TargetableBook : TargetableObjectBase
	{
		public override Enums.UIPointerType PointerType
		{
			get
			{
				return UIPointerType.Book;
			}
		}

		public override bool ToolCanInteract(Enums.UITool tool)
		{
			return tool == UITool.Book;
		}
	}
}
