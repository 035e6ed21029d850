/*
 * Keeps one ScreenBase per name and per concrete type, loading a prefab from the Resources folder
 * "Screens" when a requested screen is not registered yet. Unity calls Init once at load; it
 * creates the singleton and registers every active ScreenBase already in the scene. All Show and
 * Hide calls go through GetScreen, so lookup or instantiation always happens first.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using Repast.UI;

namespace Repast.Controllers
{
	public class ScreenController
	{
		#region Init

		/// <summary>
		/// Both dictionaries are filled together in InitScreen, and Add throws on a duplicate key,
		/// so two scene screens sharing a name or a type stop registration.
		/// </summary>
		private Dictionary<string, ScreenBase> screensByName;
		private Dictionary<Type, ScreenBase> screensByType;

		public static ScreenController Instance { get; private set; }

		[RuntimeInitializeOnLoadMethod]
		static void Init()
		{
			Instance = new ScreenController();
			Instance.FetchScreens();
		}

		private void FetchScreens()
		{
			screensByName = new Dictionary<string, ScreenBase>();
			screensByType = new Dictionary<Type, ScreenBase>();

			var screens = GameObject.FindObjectsOfType<ScreenBase>();

			foreach(var screen in screens)
			{
				InitScreen(screen, screen.gameObject.name);
				// Every found screen is shown at once, without animation: the first scene holds the
				// start screen, which nothing else shows.
				screen.Show(false);
			}
		}

		private void InitScreen(ScreenBase screen, string name)
		{
			screen.Init();
			screensByName.Add(name, screen);
			screensByType.Add(screen.GetType(), screen);
		}
		#endregion

		#region Get/Instantiate
		private ScreenBase InstantiateScreen(string name)
		{
			// The clone is registered under the requested name rather than its object name, which
			// Unity suffixes with "(Clone)".
			var screen = GameObject.Instantiate(Resources.Load<ScreenBase>("Screens/" + name)).GetComponent<ScreenBase>();
			InitScreen(screen, name);

			return screen;
		}

		private T InstantiateScreen<T>() where T : ScreenBase
		{
			// Takes the first T prefab under "Screens" and registers it under the prefab's name,
			// so GetScreen(name) finds it later.
			var screenPrefab = Resources.LoadAll<T>("Screens").FirstOrDefault();
			var screen = GameObject.Instantiate(screenPrefab).GetComponent<ScreenBase>();

			InitScreen(screen, screenPrefab.name);

			return screen as T;
		}

		public ScreenBase GetScreen(string name)
		{
			if(screensByName.ContainsKey(name))
			{
				return screensByName[name];
			}

			return InstantiateScreen(name);
		}

		public T GetScreen<T>() where T : ScreenBase
		{
			if(screensByType.ContainsKey(typeof(T)))
			{
				return screensByType[typeof(T)] as T;
			}
			return InstantiateScreen<T>();
		}
		#endregion

		#region Show/Hide

		public void ShowScreen(string name, bool animate = true, Action onDone = null)
		{
			GetScreen(name).Show(animate, onDone);
		}

		public void HideScreen(string name, bool animate = true, Action onDone = null)
		{
			GetScreen(name).Hide(animate, onDone);
		}

		public void ShowScreen<T>(bool animate = true, Action onDone = null) where T : ScreenBase
		{
			var screen = GetScreen<T>();
			screen.Show(animate, onDone);
		}

		public void HideScreen<T>(bool animate = true, Action onDone = null) where T : ScreenBase
		{
			var screen = GetScreen<T>();
			screen.Hide(animate, onDone);
		}
		#endregion
	}
}
