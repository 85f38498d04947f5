// Stand-in for the app store's billing service (not a real store): it answers unpaid unless a
// test's own call makes it answer paid.
using System;
using System.Collections.Generic;

public static class BillingStore
{
	static bool answersPaid;
	static List<string> purchased = new List<string>();

	/// <summary>For tests only: makes the store answer paid.</summary>
	public static void AnswerPaidForTest(bool paid)
	{
		answersPaid = paid;
	}

	public static void Purchase(string productId, Action<bool> callback)
	{
		Console.WriteLine("[store] purchase " + productId + ": " + (answersPaid ? "paid" : "unpaid"));
		if (answersPaid) purchased.Add(productId);
		callback(answersPaid);
	}

	public static void Restore(Action<List<string>> callback)
	{
		Console.WriteLine("[store] restore: " + (purchased.Count == 0 ? "nothing" : string.Join(",", purchased)));
		callback(new List<string>(purchased));
	}
}
