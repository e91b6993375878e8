/// <summary>
/// Holds an int either as literal text or as a formula ID. GetValue parses it or evaluates the
/// formula, truncating the result to int, and UpdateFormualrID renames matching formula IDs.
/// </summary>
public class VariableValue : IFormularIDCheck
{
	public VariableValueType Type;

	public string value;
	
	public int GetValue(Context context = null)
	{
		var result = 0;

		switch (Type)
		{
			case VariableValueType.Value:
				// If the text does not parse, TryParse sets result to 0.
				int.TryParse(value, out result);
				break;
			case VariableValueType.Formular:
				result = (int) SingletonMonoBehaviour<FormularModel>.Instance.GetFormular(value).Calculate(context);
				break;
		}

		return result;
	}

	public bool UpdateFormualrID(string oldID, string newID)
	{
		var b = false;
		if (Type == VariableValueType.Formular)
		{
			if (value != null && value.Equals(oldID))
			{
				b = true;
				value = newID;
			}
		}

		return b;
	}
}
