/*
 * Declares an empty SelectionRectangleTool class with no base type or members.
 */
using System.Windows;
using Adorners;

namespace Fantasia.Tools
{
	public class SelectionRectangleTool
	{
	}
}
