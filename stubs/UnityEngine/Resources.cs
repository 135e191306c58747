// Stand-in for the Unity engine (headless): assets load from one JSON file each under Resources/
// next to the program. Keys are the serialized field names; a Color is {"r","g","b","a"}, another
// asset is its path without extension, and a Sprite or AudioClip is a blank placeholder by name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine {

	public static class Resources {

		// Each path loads once, so the same asset is the same instance every time.
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object> ();
		static readonly string root = Path.Combine (AppContext.BaseDirectory, "Resources");

		public static T Load<T> (string path) where T : Object
		{
			return (T)Load (typeof (T), path);
		}

		public static T[] LoadAll<T> (string path) where T : Object
		{
			return Directory.GetFiles (Path.Combine (root, path), "*.json").OrderBy (f => f)
				.Select (f => Load (typeof (T), path + "/" + Path.GetFileNameWithoutExtension (f))).OfType<T> ().ToArray ();
		}

		static Object Load (Type type, string path)
		{
			if (loaded.TryGetValue (path, out Object asset)) {
				return asset;
			}
			asset = (Object)Activator.CreateInstance (type, true);
			asset.name = Path.GetFileName (path);
			loaded [path] = asset;
			using (JsonDocument json = JsonDocument.Parse (File.ReadAllText (Path.Combine (root, path + ".json")))) {
				foreach (JsonProperty property in json.RootElement.EnumerateObject ()) {
					FieldInfo field = Player.Field (type, property.Name);
					field.SetValue (asset, Value (field.FieldType, property.Value));
				}
			}
			return asset;
		}

		static object Value (Type type, JsonElement value)
		{
			if (type == typeof (int)) {
				return value.GetInt32 ();
			}
			if (type == typeof (float)) {
				return value.GetSingle ();
			}
			if (type == typeof (bool)) {
				return value.GetBoolean ();
			}
			if (type == typeof (string)) {
				return value.GetString ();
			}
			if (type == typeof (Color)) {
				return new Color (value.GetProperty ("r").GetSingle (), value.GetProperty ("g").GetSingle (), value.GetProperty ("b").GetSingle (), value.GetProperty ("a").GetSingle ());
			}
			if (type == typeof (Sprite) || type == typeof (AudioClip)) {
				var placeholder = (Object)Activator.CreateInstance (type);
				placeholder.name = value.GetString ();
				return placeholder;
			}
			if (type.IsArray) {
				Array array = Array.CreateInstance (type.GetElementType (), value.GetArrayLength ());
				for (int i = 0; i < array.Length; i++) {
					array.SetValue (Value (type.GetElementType (), value [i]), i);
				}
				return array;
			}
			return Load (type, value.GetString ());
		}
	}
}
