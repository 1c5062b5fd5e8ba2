using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one selectable gold amount: SetValue stores and formats it, SetChecked toggles the check
/// mark.
/// </summary>
public class ItemValueGold : MonoBehaviour {

	[SerializeField]
	private Text txt_value;

	[SerializeField]
	private GameObject check;

	public long Value{
		get ;
		set;
	}

	public void SetValue(long valueMoney){
		this.Value = valueMoney;
		this.txt_value.text = MoneyFormatter.FormatInteger (Value);
	}

	public void SetChecked(bool isCheck){
		this.check.SetActive (isCheck);
	}
}
