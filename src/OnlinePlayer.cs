using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A player as the server knows it: profile, progress summary and the platform accounts linked
/// to it. Read from and written as the server's player hashtable.
/// </summary>
public class OnlinePlayer
{
	/// <summary>
	/// A platform account linked to the player. account is the local OnlineAccount of the same
	/// type, or null when this device has none.
	/// </summary>
	public class AccountInfo
	{
		public OnlineAccount account;
		public string id;
		public string name;
	}

	public string id;
	public string name;
	public string avatar;
	public int rank;
	public int stars;
	public int coins;
	public int goldMedals;
	public int silverMedals;
	public int bronzeMedals;
	public List<AccountInfo> accounts = new List<AccountInfo>();

	public OnlinePlayer(Hashtable hashtable)
	{
		id = HashtableUtils.GetString(hashtable, "id", string.Empty);
		name = HashtableUtils.GetString(hashtable, "name", string.Empty);
		avatar = HashtableUtils.GetString(hashtable, "avatar", string.Empty);
		rank = HashtableUtils.GetInt(hashtable, "rank", 0);
		stars = HashtableUtils.GetInt(hashtable, "stars", 0);
		coins = HashtableUtils.GetInt(hashtable, "coins", 0);
		goldMedals = HashtableUtils.GetInt(hashtable, "gold_medals", 0);
		silverMedals = HashtableUtils.GetInt(hashtable, "silver_medals", 0);
		bronzeMedals = HashtableUtils.GetInt(hashtable, "bronze_medals", 0);

		foreach (Hashtable accountHashtable in HashtableUtils.GetArrayList(hashtable, "accounts") ?? new ArrayList())
		{
			string accountType = HashtableUtils.GetString(accountHashtable, "acc_type", string.Empty);
			accounts.Add(new AccountInfo()
			{
				account = OnlineAccount.Instances.Find(a => a.accountType == accountType),
				id = HashtableUtils.GetString(accountHashtable, "acc_id", string.Empty),
				name = HashtableUtils.GetString(accountHashtable, "acc_name", string.Empty),
			});
		}
	}

	/// <summary>
	/// Same keys the constructor reads. An account without a local OnlineAccount is left out, as
	/// its type is not known here.
	/// </summary>
	public Hashtable ToHashtable()
	{
		Hashtable hashtable = new Hashtable();
		hashtable["id"] = id;
		hashtable["name"] = name;
		hashtable["avatar"] = avatar;
		hashtable["rank"] = rank;
		hashtable["stars"] = stars;
		hashtable["coins"] = coins;
		hashtable["gold_medals"] = goldMedals;
		hashtable["silver_medals"] = silverMedals;
		hashtable["bronze_medals"] = bronzeMedals;

		ArrayList accountList = new ArrayList();
		foreach (AccountInfo info in accounts)
		{
			if (info.account == null)
				continue;

			Hashtable accountHashtable = new Hashtable();
			accountHashtable["acc_type"] = info.account.accountType;
			accountHashtable["acc_id"] = info.id;
			accountHashtable["acc_name"] = info.name;
			accountList.Add(accountHashtable);
		}
		hashtable["accounts"] = accountList;

		return hashtable;
	}
}
