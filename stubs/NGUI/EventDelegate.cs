// Stand-in for NGUI (Tasharen's UI library for Unity): EventDelegate, the callback lists of tweens and triggers.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	Callback action;
	public bool oneShot = false;

	public EventDelegate(Callback call) { action = call; }

	public bool Execute()
	{
		if (action == null) return false;
		action();
		return true;
	}

	// Runs every delegate of the list; one-shot ones are removed after their run.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			if (del != null)
			{
				del.Execute();
				if (i >= list.Count) break;
				if (list[i] != del) continue;
				if (del.oneShot) { list.RemoveAt(i); continue; }
			}
			++i;
		}
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		EventDelegate del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return null;
		foreach (EventDelegate d in list)
			if (d != null && d.action == callback) return d;
		EventDelegate del = new EventDelegate(callback);
		del.oneShot = oneShot;
		list.Add(del);
		return del;
	}
}
