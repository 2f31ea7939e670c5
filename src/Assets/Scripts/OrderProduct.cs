/*
 * Drives one product row of an order: a read-only price field, a quantity field with plus and
 * minus buttons, and a note field. Awake looks up the three input fields by child name, so it must
 * run before Price is assigned, since the setter writes into the price field. The price setter
 * stores the base price and displays it, scaled by SettingController.Multiple when
 * SettingController.Type is "1"; RetailPrice reads the displayed text back. Price and quantity
 * handlers normalise the typed text and then raise PriceChange so a listener can recompute order
 * totals; note edits only update Note.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using MYUI;

/// <summary>
/// 订购单产品脚本
/// </summary>
public class OrderProduct : MonoBehaviour
{
    //价格输入框
    private MyInputField PriceInput;
    //数量输入框
    private MyInputField SumInput;
    //注释输入框
    private InputField NoteInput;

    //价格
    private double _price;
    /// <summary>
    /// Setting this stores the raw price but displays the possibly scaled value, e.g. price 10 with
    /// Multiple "1.2" shows "12.00".
    /// </summary>
    public double Price
    {
        get
        {
            return _price;
        }
        set
        {
            _price = value;
            Debug.Log(value);
            //根据品牌商对应的系数调节产品价格
            if (SettingController.Type == "1")
            {
                //四舍五入
                PriceInput.text = (_price * float.Parse(SettingController.Multiple)).ToString("0.00");
            }
            else
            {
                PriceInput.text = _price.ToString("0.00");
            }
        }
    }

    //数量
    public int Sum = 1;
    //注释
    public string Note = string.Empty;

    /// <summary>
    /// 零售价
    /// </summary>
    public double RetailPrice
    {
        // Parses the displayed text, so it returns the scaled price, not _price; text that is not
        // a number makes it throw.
        get
        {
            return double.Parse(PriceInput.text);
        }
    }

    private void Awake()
    {
        PriceInput = transform.Find("PriceInputField").GetComponent<MyInputField>();
        SumInput = transform.Find("SumInputField").GetComponent<MyInputField>();
        SumInput.text = this.Sum.ToString();
        NoteInput = transform.Find("NoteInputField").GetComponent<InputField>();
        //产品价格输入框只读
        this.PriceInput.enabled = false;
    }

    /// <summary>
    /// 价格输入框结束编辑
    /// </summary>
    public void PriceEndEdit()
    {
        //如果输入框为空则设为0
        if (this.PriceInput.text == string.Empty)
        {
            this.PriceInput.text = "0";
        }
        //通知订单数据更新
        if (PriceChange != null)
        {
            PriceChange();
        }
    }

    /// <summary>
    /// 价格输入框编辑时触发的事件
    /// </summary>
    public void PriceEdit()
    {
        //判断是否含有小数点
        if (this.PriceInput.text.Contains(".") && this.PriceInput.text.IndexOf(".") < this.PriceInput.text.Length - 2)
        {
            // Cuts to two decimals, e.g. "3.456": the dot is at 1, which is below 5-2, so the
            // first 4 characters "3.45" are kept.
            this.PriceInput.text = this.PriceInput.text.Substring(0, this.PriceInput.text.IndexOf(".") + 3);
        }
        //价格不允许以0开头
        if (this.PriceInput.text.Length > 1 && this.PriceInput.text.Substring(0, 1) == "0" && this.PriceInput.text.Substring(1, 1) != ".")
        {
            // "05" becomes "5", while "0.5" is kept because its second character is the dot.
            this.PriceInput.text = this.PriceInput.text.Remove(0, 1);
        }
    }

    /// <summary>
    /// 数量输入框结束编辑
    /// </summary>
    public void SumEndEdit()
    {
        //如果输入框为空或为0则设为1
        if (this.SumInput.text == string.Empty || this.SumInput.text == "0")
        {
            this.SumInput.text = "1";
            this.Sum = 1;
        }
        // By this point the text holds at least "1", which is parsed into Sum.
        this.Sum = int.Parse(this.SumInput.text);
        //通知订单数据更新
        if (PriceChange != null)
        {
            PriceChange();
        }
    }

    /// <summary>
    /// 数量输入框编辑时触发的事件
    /// </summary>
    public void SumEdit()
    {
        //数量不允许以0开头
        if (this.SumInput.text.Length > 1 && this.SumInput.text.Substring(0, 1) == "0")
        {
            this.SumInput.text = this.SumInput.text.Remove(0, 1);
        }
    }

    /// <summary>
    /// 增加或减少产品数量
    /// </summary>
    /// <param name="Btn"></param>
    public void ChangeSum(Button Btn)
    {
        // Sum is kept between 1 and 999999; a button with any other name only rewrites the field
        // and raises the event.
        switch (Btn.name)
        {
            case "Add"://增加数量
                //数量不能超过999999
                if (this.Sum < 999999)
                {
                    this.Sum++;
                }
                break;
            case "Minus"://减少数量
                //数量不能小于1
                if (this.Sum > 1)
                {
                    this.Sum--;
                }
                break;
        }
        this.SumInput.text = this.Sum.ToString();
        //通知订单数据更新
        if (PriceChange != null)
        {
            PriceChange();
        }
    }

    /// <summary>
    /// 注释输入框结束编辑
    /// </summary>
    public void NoteEndEdit()
    {
        // Asterisks are removed from the note before it is stored.
        NoteInput.text = NoteInput.text.Replace("*", string.Empty);
        this.Note = NoteInput.text;
    }

    /// <summary>
    /// PriceChange fires after committed price or quantity changes and takes no arguments, so
    /// listeners read Sum and RetailPrice themselves.
    /// </summary>
    public delegate void PriceChangeEventHandler();
    public event PriceChangeEventHandler PriceChange;//定义事件
}
