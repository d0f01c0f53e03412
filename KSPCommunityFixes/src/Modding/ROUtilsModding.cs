using System;
using System.Reflection;
using UnityEngine;

// Value read/write (ConfigNode.ReadValue / ConfigNode.WriteValue in the stock implementation)
// extended with some new types for ROUtils fields handling.
namespace KSPCommunityFixes.Modding {
	public static class FieldData {
		/// <summary>
		/// Stock helpers are non-public statics, matched by exact signature. A null result is
		/// logged once, and callers then fall back.
		/// </summary>
		static MethodInfo StockMethod(string name, params Type[] parameters) {
			var method = typeof(ConfigNode).GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic, null, parameters, null);
			if (method == null)
				Debug.LogError("[Refit] KSP ConfigNode." + name + " not found; ROUtils value persistence will not work");
			return method;
		}
		static readonly MethodInfo StockIsValue     = StockMethod("IsValue", typeof(Type));
		static readonly MethodInfo StockReadValue   = StockMethod("ReadValue", typeof(Type), typeof(string));
		static readonly MethodInfo StockWriteValue  = StockMethod("WriteValue", typeof(string), typeof(Type), typeof(object), typeof(ConfigNode));

		// Valid (single-valued) type?
		public static DataType ValueDataType(Type type) {
			if (type == null) return DataType.Unsupported;
			if (type == typeof(string) || type.IsEnum || type.IsPrimitive) return DataType.Value; // strings, enums, primitives
			// Any failure from the stock check maps to Unsupported, as does a missing method.
			try { return StockIsValue != null && (bool)StockIsValue.Invoke(null, new object[] { type }) ? DataType.Value : DataType.Unsupported; } // other stock value types
			catch (Exception) { return DataType.Unsupported; }
		}

		// Read a value (same as KSP.ConfigNode.ReadValue).
		public static object ReadValue(string text, DataType dataType, Type type) {
			if (text == null || type == null || dataType == DataType.Unsupported)
				return null;
			if (type == typeof(string)) return text;       // (faster)
			try {
				// Enum.Parse ignores case and accepts comma-joined names for flags.
				if (type.IsEnum) return Enum.Parse(type, text, true); // handling enums here instead of stock supports MM overriding enums ~~~
				// Yields null when the stock reader was not found.
				return StockReadValue?.Invoke(null, new object[] { type, text });
			} catch (Exception e) {
				// GetBaseException unwraps the TargetInvocationException that Invoke throws,
				// exposing the real cause.
				Debug.LogWarning("[Refit] Could not read '" + text + "' as " + type.Name + ": " + e.GetBaseException().Message);
				return null;
			}
		}

		// Write a value (same as KSP.ConfigNode.WriteValue).
		public static string WriteValue(object value, DataType dataType) {
			if (value == null || dataType == DataType.Unsupported)
				return null;
			if (value is string str) return str;           // (faster)
			try {
				var type = value.GetType();
				if (type.IsEnum) return value.ToString();  // (same as stock)
				var node = new ConfigNode();
				// The stock writer stores into a node, so a throwaway node under key "v" captures
				// the text.
				StockWriteValue?.Invoke(null, new object[] { "v", type, value, node });
				return node.GetValue("v") ?? value.ToString();
			} catch (Exception e) {
				Debug.LogWarning("[Refit] Could not write " + value.GetType().Name + ": " + e.GetBaseException().Message);
				return value.ToString();
			}
		}
	}

	public enum DataType { Unsupported, Value }
}
