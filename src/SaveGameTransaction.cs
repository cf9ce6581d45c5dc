/*
 * Holds one save-game transaction record, an id with optional coin, token and item amounts, and
 * converts it to and from a Hashtable through the SaveGameElement overrides. Save writes only
 * nonzero or nonempty amounts, and Load fills any absent key with zero or an empty string, so
 * omitted amounts come back as their defaults. Identity rests on the id alone: Equals compares
 * ids, and MergeFrom accepts only a record with the same id and then takes over its payload.
 */
using System;
using System.Collections;
using UnityEngine;

public class SaveGameTransaction : SaveGameElement<SaveGameTransaction>, IEquatable<SaveGameTransaction>
{
    public string id;

    public int coins;
    public int tokens;

    public string itemName = string.Empty;
    public int itemCount;

    public SaveGameTransaction()
    {
    }

    protected override void CopyFrom(SaveGameTransaction other)
    {
        id = other.id;
        coins = other.coins;
        tokens = other.tokens;
        itemName = other.itemName;
        itemCount = other.itemCount;
    }

    protected override bool MergeFrom(SaveGameTransaction other)
    {
        // a transaction with a different id cannot be merged into this one
        if (id != other.id)
        {
            return false;
        }

        // Returns true only when at least one payload field differed, so callers can count real
        // changes; an identical record leaves this one untouched and returns false.
        if (coins != other.coins || tokens != other.tokens || itemName != other.itemName || itemCount != other.itemCount)
        {
            coins = other.coins;
            tokens = other.tokens;
            itemName = other.itemName;
            itemCount = other.itemCount;
            return true;
        }

        return false;
    }

    protected override void Save(Hashtable data)
    {
        // The id is written even when empty, unlike the amounts below.
        data["id"] = id;

        if (coins != 0)
        {
            data["coins"] = coins;
        }

        if (tokens != 0)
        {
            data["tokens"] = tokens;
        }

        if (!string.IsNullOrEmpty(itemName))
        {
            data["item_name"] = itemName;
        }

        if (itemCount != 0)
        {
            data["item_count"] = itemCount;
        }
    }

    /// <summary>
    /// Gives a Hashtable holding just the id, unlike Save, which also writes the amounts.
    /// </summary>
    public Hashtable ToHashtableWithoutPayload()
    {
        Hashtable data = new Hashtable();
        data["id"] = id;
        return data;
    }
    protected override void Load(Hashtable data)
    {
        id = HashtableUtils.GetString(data, "id", string.Empty);

        coins = HashtableUtils.GetInt(data, "coins", 0);
        tokens = HashtableUtils.GetInt(data, "tokens", 0);
        itemName = HashtableUtils.GetString(data, "item_name", string.Empty);
        itemCount = HashtableUtils.GetInt(data, "item_count", 0);
    }

    /// <summary>
    /// Equality ignores coins, tokens and items, so two records with the same id but different
    /// amounts are equal; list lookups and merges depend on this.
    /// </summary>
    public bool Equals(SaveGameTransaction other)
    {
        return id == other.id;
    }

    public override bool Equals(object other)
    {
        if (other is SaveGameTransaction)
        {
            return Equals((SaveGameTransaction)other);
        }

        return base.Equals(other);
    }

    /// <summary>
    /// Builds text such as "abc, 5 coins, potion 2"; zero amounts and an empty item name are left
    /// out.
    /// </summary>
    public override string ToString()
    {
        string s = id;
        if (coins != 0)
        {
            s += string.Format(", {0} coins", coins);
        }

        if (tokens != 0)
        {
            s += string.Format(", {0} tokens", tokens);
        }

        if (!string.IsNullOrEmpty(itemName))
        {
            s += string.Format(", {0} {1}", itemName, itemCount);
        }

        return s;
    }
}
