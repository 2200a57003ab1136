/*
 * Holds one purchasable item's fixed catalogue data plus a unit count that is kept in PlayerPrefs
 * under the item's type string.
 */
using UnityEngine;
using System;

public class GameDataSlot
{
    private int m_id;
    private string m_type;
    private int m_price;
    public int m_units;
    public string m_title;
    public string m_shop;
    private int m_numberBought;

    public GameDataSlot(int _id, string _type, int _price, int _units, string _title, string _shop, int _numberBought)
    {
        m_id = _id;
        m_type = _type;
        m_price = _price;
        m_units = _units;
        m_title = _title;
        m_shop = _shop;
        m_numberBought = _numberBought;

        // A count saved earlier under this type overrides the _units argument, so every slot built
        // with the same type starts from the same stored value.
        if (PlayerPrefs.HasKey(m_type))
        {
            m_units = PlayerPrefs.GetInt(m_type);
        }
    }
    public int Id
    {
        get { return m_id; }
    }
    public string Type
    {
        get { return m_type; }
    }
    public int Price
    {
        get { return m_price; }
    }
    public int Units
    {
        get { return m_units; }
        set
        {
            m_units = value;
            // Negative assignments are clamped, e.g. setting -3 leaves 0.
            if (m_units < 0)
                m_units = 0;
        }
    }
    public string Title
    {
        get { return m_title; }
    }
    public string Shop
    {
        get { return m_shop; }
    }
    public int NumberBought
    {
        get { return m_numberBought; }
    }
    public void SaveData()
    {
        // Writes under the same key the constructor reads back.
        PlayerPrefs.SetInt(m_type, m_units);
    }

}
