/*
 * Two sample components: one tags a field with multi-line, tab-indented SelectableLabel text, and
 * the other uses Unity's built-in Tooltip attribute.
 */
using UnityEngine;

namespace propertydrawercollection
{
	public class SelectableLabelExample : MonoBehaviour
	{		
		[SelectableLabel("ラベルを選択できるようになります\n\thttps://code.example/sample/property-drawer-collection\n\t\tこのようにURLをコピペすると気に便利")]
		public string hoge;		
	}
	public class TooltipExample : MonoBehaviour
	{		
		[Tooltip("こんな感じでツールチップが表示されます")]
		public string test;		
	}
	
}
