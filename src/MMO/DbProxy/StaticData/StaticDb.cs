/*
 * Loads the static records lazily, on the first read of Instance, by reading static_db.json from
 * the application's base directory and deserializing it with System.Text.Json. IncludeFields is
 * needed because the tables are public fields, not properties; without it they would stay null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace MMO.DbProxy.StaticData
{
	/// <summary>
	/// The game's static records, loaded once from static_db.json beside the build.
	/// </summary>
	public class StaticDb
	{
		private static StaticDb s_instance;

		public Dictionary<int, global::StaticData.vehicle> vehicle;
		public Dictionary<int, global::StaticData.weapon> weapon;
		public Dictionary<string, string> strings;

		public static StaticDb Instance
		{
			get
			{
				if (s_instance == null)
				{
					string strJson = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "static_db.json"));
					s_instance = JsonSerializer.Deserialize<StaticDb>(strJson, new JsonSerializerOptions { IncludeFields = true });
				}
				return s_instance;
			}
		}
	}
}
