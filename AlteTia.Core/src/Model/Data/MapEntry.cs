/*
 * Maps a row of the map_entries table to a map point with coordinates, a type, a mode and several
 * texts. Name, Description, Region, ExtraData and the pairs in AdditionalDataJson are stored as
 * keys and resolved through GetResourceText when read. User-generated entries are the exception:
 * they return their name and description raw. Only the Name and Description setters set IsDirty,
 * and it stays set until ClearIsDirty is called. GetFilterRelevantContent joins the resolved texts
 * into one searchable block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using AlteTia.Core.Resources;
using SQLite;

namespace AlteTia.Core.Model.Data
{
	[Table("map_entries")]
	public class MapEntry : ProgressBaseModel, IModeFiltered
	{
		private string _region;
		private string _extraData;

		[JsonIgnore]
		public string DescriptionKey { get; protected set; }

		[JsonIgnore]
		public string NameKey { get; protected set; }

		[Column("map")]
		public string Map { get; set; }

		[Column("map_group"), JsonIgnore]
		public string MapGroup { get; set; }

		[Column("type")]
		public string Type { get; set; }

		[Column("mode")]
		public string Mode { get; set; }

		[Column("name")]
		public string Name
		{
			// User-generated entries keep typed text in NameKey, so it is returned as is; other
			// entries hold a resource key there.
			get => IsUserGenerated ? NameKey : GetResourceText(NameKey);
			set
			{
				// Compares with the resolved text, so assigning the text already shown neither
				// changes NameKey nor marks the entry dirty.
				if (String.Equals(Name, value, StringComparison.Ordinal))
					return;

				NameKey = value;
				IsDirty = true;
			}
		}

		[JsonIgnore]
		public string DisplayName => NameKey.StartsWith("DB_") ? Name : AppResources.ResourceManager.GetString($"MapName_{NameKey}");

		[Column("region"), JsonIgnore]
		public string Region
		{
			get => GetResourceText(_region);
			set
			{
				if (String.Equals(_region, value, StringComparison.Ordinal))
					return;

				_region = value;
			}
		}

		[Column("description")]
		public string Description
		{
			get => IsUserGenerated ? DescriptionKey : GetResourceText(DescriptionKey);
			set
			{
				if (String.Equals(Description, value, StringComparison.Ordinal))
					return;

				DescriptionKey = value;
				IsDirty = true;
			}
		}
        
		[JsonIgnore]
		public string ShortName {
			// Names over 32 characters are cut: a 40-character name yields its first 32, while
			// null, empty and shorter names pass through. Setting writes through Name, so it can
			// mark the entry dirty.
			get => String.IsNullOrEmpty(Name) || Name.Length <= 32 ? Name : Name.Substring(0, 32);
			set
			{
				if (String.Equals(ShortName, value, StringComparison.Ordinal))
					return;

				Name = value;
			}
		}

		[JsonIgnore]
		public string ShortDescription {
			// Follows the ShortName rule with a limit of 192 characters, writing through
			// Description.
			get => String.IsNullOrEmpty(Description) || Description.Length <= 192 ? Description : Description.Substring(0, 192);
			set
			{
				if (String.Equals(ShortDescription, value, StringComparison.Ordinal))
					return;

				Description = value;
			}
		}

		[Column("image"), JsonIgnore]
		public string Image { get; set; }

		[Column("longitude")]
		public double Longitude { get; set; }

		[Column("latitude")]
		public double Latitude { get; set; }

		[Column("additional_data"), JsonIgnore]
		public string AdditionalDataJson { get; set; }

		[JsonIgnore]
		public bool HasAdditionalData => !String.IsNullOrEmpty(AdditionalDataJson);

		[JsonIgnore]
		public string ExtraData
		{
			get => GetResourceText(_extraData);
			set
			{
				if (String.Equals(_extraData, value, StringComparison.Ordinal))
					return;

				_extraData = value;
			}
		}

		[JsonIgnore]
		public string AdditionalData
		{
			get
			{
				if (String.IsNullOrEmpty(AdditionalDataJson))
					return AdditionalDataJson;

				var data = JsonConvert.DeserializeObject<Dictionary<string, string>>(AdditionalDataJson);
				// Each JSON pair becomes a bold resolved key, a colon and the resolved value,
				// joined by <br />. For example, {"a":"x","b":"y"} gives <b>A:</b> X<br
				// /><b>B:</b> Y, where A, X, B and Y are the texts GetResourceText returns for a,
				// x, b and y.
				return string.Join("<br />", data.Select(p => "<b>" + GetResourceText(p.Key) + ":</b> " + GetResourceText(p.Value)));
			}
		}

		[Column("map_filter_rule"), JsonIgnore]
		public string MapFilterRule { get; set; }

		[Column("guide"), JsonIgnore]
		public string Guide { get; set; }

		[JsonIgnore]
		public bool HasRegion => !String.IsNullOrEmpty(Region);

		private bool _isUserGenerated;
		public bool IsUserGenerated { get => _isUserGenerated;
			set
			{
				if (_isUserGenerated == value) return;
				_isUserGenerated = value;
			}
		}

		/// <summary>
		/// Not stored in the table; only the Name and Description setters set it.
		/// </summary>
		[Ignore, JsonIgnore]
		public bool IsDirty { get; private set; }

		public void ClearIsDirty()
		{
			if (IsDirty)
				IsDirty = false;
		}

		private bool _isActive;
		[Ignore, JsonIgnore]
		public bool IsActive
		{
			get => _isActive;
			set
			{
				if (_isActive == value) return;
				_isActive = value;
			}
		}

		protected override string GetFilterRelevantContent(bool repeatName)
		{
			var builder = new StringBuilder();
			builder.AppendLine(Name);
			builder.AppendLine(AppResources.ResourceManager.GetString($"MapName_{Map}"));
			builder.AppendLine(AppResources.ResourceManager.GetString($"ActiveMode_{Mode}_Name"));
			builder.AppendLine(Type);
			builder.AppendLine(Region);
			builder.AppendLine(Description);
			builder.AppendLine(AdditionalData);
			builder.AppendLine(ExtraData);

			// When requested, the name is appended a second time after all other lines.
			if (repeatName)
				builder.AppendLine(Name);

			return builder.ToString();
		}
	}
}
