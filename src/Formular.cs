/*
 * Lets a formula be built one item at a time from constants, operator and bracket symbols and
 * function calls, and evaluates it to a float. Add and Backspace change the infix list and the
 * item map, then rebuild the postfix list with a shunting-yard pass. Calculate reads only the
 * postfix list. IDs come from NextID in sequence, so an item's ID matches its index in the infix
 * list as long as items are added only through Add after Init. Backspace depends on that match.
 */
using System.Collections.Generic;
using System.Text;
using Custom;

public class Formular : IFormularIDCheck
{
    public string ID;
    public string Name;
    /// <summary>
    /// Item lookup by ID, shared by the infix and postfix lists, which store only IDs.
    /// </summary>
    public Dictionary<int, FormularItem> FormularItemMap;
    /// <summary>
    /// Item IDs in the order they were entered (infix).
    /// </summary>
    public List<int> NifixStack;
    /// <summary>
    /// The same IDs in postfix order, with brackets removed, rebuilt in full on every change.
    /// </summary>
    public List<int> PostStack;

    /// <summary>
    /// ID for the next added item, which is also the count of items entered since Init.
    /// </summary>
    public int NextID;

    /// <summary>
    /// Only clears the collections, so they must already exist before the first call.
    /// </summary>
    public void Init()
    {
        FormularItemMap.Clear();
        NifixStack.Clear();
        PostStack.Clear();
        NextID = 0;
    }

    /// <summary>
    /// Returns null when the ID is absent.
    /// </summary>
    public FormularItem GetItem(int id)
    {
        FormularItem formularItem;
        FormularItemMap.TryGetValue(id, out formularItem);
        return formularItem;
    }

    /// <summary>
    /// For Constant the value must be a boxed float, and for Symbol a boxed int, or the cast throws
    /// InvalidCastException. Function types ignore the value and get a new CustomFunction with a
    /// fixed FuncType.
    /// </summary>
    public void Add(FormularItemType type, object value)
    {
        FormularItem formularItem = new FormularItem
        {
            ID = NextID,
            Type = (int) type
        };
        switch (type)
        {
            case FormularItemType.Constant:
                formularItem.Value = (float)value;
                break;
            case FormularItemType.Function:
                formularItem.Function = new CustomFunction
                {
                    FuncType = "IntToFloat"
                };
                formularItem.Function.InitArgs();
                break;
            case FormularItemType.Symbol:
                formularItem.Symbol = (int) value;
                break;
            case FormularItemType.IntFunction:
                formularItem.Function = new CustomFunction()
                {
                    FuncType = "FloatToInt",
                };
                formularItem.Function.InitArgs();
                break;
        }
        NifixStack.Add(formularItem.ID);
        FormularItemMap[formularItem.ID] = formularItem;
        NextID++;
        UpdatePostExpression();
    }

    /// <summary>
    /// Removes the last entered item. Because IDs match indexes, NextID after the decrement is both
    /// the map key and the list position. Does nothing when the formula is empty.
    /// </summary>
    public void Backspace()
    {
        if (NextID <= 0)
            return;

        NextID--;
        FormularItemMap.Remove(NextID);
        NifixStack.RemoveAt(NextID);
        UpdatePostExpression();
    }

    /// <summary>
    /// Shunting-yard conversion. Example: 1 + 2 * 3 emits 1, pushes +, emits 2, pushes * because it
    /// has higher priority than +, emits 3, then flushes * and + to give 1 2 3 * +.
    /// </summary>
    public void UpdatePostExpression()
    {
        Stack<FormularItem> formularItemStack = new Stack<FormularItem>();
        PostStack.Clear();
        for (int index = 0; index < NifixStack.Count; ++index)
        {
            int key = NifixStack[index];
            FormularItem fi = GetItem(key);
            // An ID missing from the map gives null here, and reading Type then throws.
            switch (fi.Type)
            {
                case (int) FormularItemType.Constant:
                case (int) FormularItemType.Function:
                case (int) FormularItemType.IntFunction:
                {
                    PostStack.Add(fi.ID);
                    continue;
                }

                default:
                {
                    if (fi.Symbol == (int)FormularSymbolType.LeftBracket)
                    {
                        formularItemStack.Push(fi);
                        continue;
                    }

                    if (fi.Symbol == (int)FormularSymbolType.RightBracket)
                    {
                        // Emits the operators back to the matching left bracket. An unmatched
                        // right bracket just empties the stack.
                        while (formularItemStack.Count > 0 && formularItemStack.Peek().Symbol != (int)FormularSymbolType.LeftBracket)
                        {
                            PostStack.Add(formularItemStack.Pop().ID);
                        }
                        // Drops the left bracket so that brackets never reach PostStack.
                        if (formularItemStack.Count > 0)
                        {
                            formularItemStack.Pop();
                        }
                        continue;
                    }

                    // The <= makes equal priorities left-associative, so 5 - 2 - 1 becomes 5 2 - 1
                    // -. Operators have priority of at least 1, so they stop at a left bracket
                    // (priority 0).
                    while ((formularItemStack.Count > 0) && (GetSymbolPriority(fi.Symbol) <= GetSymbolPriority(formularItemStack.Peek().Symbol)))
                    {
                        PostStack.Add(formularItemStack.Pop().ID);
                    }
                    formularItemStack.Push(fi);
                    continue;
                }
            }
        }

        // Flushes the operators that are still stacked once the input ends.
        while (formularItemStack.Count > 0)
        {
            PostStack.Add(formularItemStack.Pop().ID);
        }
    }

    /// <summary>
    /// Higher numbers bind tighter. Other symbols get -1.
    /// </summary>
    private static int GetSymbolPriority(int symbol)
    {
        switch (symbol)
        {
            case (int) FormularSymbolType.Plus:
            case (int) FormularSymbolType.Minus:
                return 1;
            case (int) FormularSymbolType.Multiply:
            case (int) FormularSymbolType.Divide:
                return 2;
            case (int) FormularSymbolType.LeftBracket:
                return 0;
            default:
                return -1;
        }
    }
    
    /// <summary>
    /// Builds the display text from the infix list. Items are separated by two non-breaking spaces,
    /// except after a bracket and after the last item.
    /// </summary>
    public override string ToString()
    {
        StringBuilder stringBuilder = Util.GetStringBuilder();
        for (int index = 0; index < NifixStack.Count; ++index)
        {
            int key = NifixStack[index];
            FormularItem item = GetItem(key);
            string text;
            switch (item.Type)
            {
                case (int) FormularItemType.Function:
                case (int) FormularItemType.IntFunction:
                    text = item.Function.ToDesc(false);
                    text = Util.GetEmojiText(text);
                    break;
                case (int) FormularItemType.Symbol:
                    text = ((FormularSymbolType) item.Symbol).ToChinese();
                    break;
                default:
                    text = item.Value.ToString();
                    break;
            }
            stringBuilder.Append(text);
            // 左右括号不需要空格
            if (index != NifixStack.Count - 1 && !(item.Type == (int)FormularItemType.Symbol && (item.Symbol == (int)FormularSymbolType.RightBracket || item.Symbol == (int)FormularSymbolType.LeftBracket)))
            {
                stringBuilder.Append("\u00A0\u00A0");
            }
        }

        // The text is read before the pooled builder is returned.
        string result = stringBuilder.ToString();
        Util.RecycleStringBuiler(stringBuilder);
        return result;
    }

    /// <summary>
    /// Evaluates PostStack on a pooled float stack and returns the value of the last step, which is
    /// 0 when the list is empty. Example: for 1 2 3 * +, the * pops 3 and 2 and pushes 6, then +
    /// pops 6 and 1 and gives 7. An operator without two operands makes Pop throw
    /// InvalidOperationException.
    /// </summary>
    public float Calculate(Context context)
    {
        Stack<float> stack = StackPool<float>.Get();
        float result = 0;
        for (int i = 0; i < PostStack.Count; i++)
        {
            int id = PostStack[i];
            FormularItem fi = FormularItemMap[id];
            switch (fi.Type)
            {
                case (int)FormularItemType.Symbol:
                    {
                        // x is popped first, so it is the right operand and y is the left one.
                        // That is why the minus case computes y - x and the divide case computes y
                        // / x.
                        float x = stack.Pop();
                        float y = stack.Pop();
                        switch (fi.Symbol)
                        {
                            case (int)FormularSymbolType.Plus:
                            // Unknown symbol values are treated as addition.
                            default:
                                result = x + y;
                                break;
                            case (int)FormularSymbolType.Minus:
                                result = y - x;
                                break;
                            case (int)FormularSymbolType.Multiply:
                                result = x * y;
                                break;
                            case (int)FormularSymbolType.Divide:
                                result = y / x;
                                break;
                        }
                        break;
                    }
                case (int)FormularItemType.Function:
                    {
                        FunctionReturnData returnData = fi.Function.Execute(context);
                        result = returnData.FloatValue;
                        SingletonMonoBehaviour<FunctionModel>.Instance.RecycleReturnData(returnData);
                        break;
                    }
                case (int)FormularItemType.IntFunction:
                    {
                        FunctionReturnData returnData = fi.Function.Execute(context);
                        // The int result is converted to float.
                        result = returnData.IntValue;
                        SingletonMonoBehaviour<FunctionModel>.Instance.RecycleReturnData(returnData);
                        break;
                    }
                default:
                    {
                        result = fi.Value;
                        break;
                    }
            }
            stack.Push(result);
        }

        StackPool<float>.Recycle(stack);
        return result;
    }

    /// <summary>
    /// Replaces this formula's ID when it equals oldID, and passes the rename to every function
    /// item. Each function is always visited, and the method returns true if any part changed.
    /// </summary>
    public bool UpdateFormualrID(string oldID, string newID)
    {
        bool dirty = false;
        if (ID.Equals(oldID))
        {
            dirty = true;
            ID = newID;
        }

        foreach (FormularItem formularItem in FormularItemMap.Values)
        {
            switch (formularItem.Type)
            {
                case (int) FormularItemType.Function:
                case (int) FormularItemType.IntFunction:
                {
                    if (formularItem.Function.UpdateFormualrID(oldID, newID))
                    {
                        dirty = true;
                    }
                    break;
                }
            }
        }
        return dirty;
    }
}

/// <summary>
/// One entry of a formula. Type holds a FormularItemType value as an int, and only the field that
/// matches it is set.
/// </summary>
public class FormularItem
{
    public int ID;
    public int Type;

    public int Symbol;
    public float Value;
    public CustomFunction Function;
}
