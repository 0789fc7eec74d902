/*
 * Reads, writes and deletes values under HKEY_CLASSES_ROOT by splitting each path on backslashes
 * and opening one subkey at a time from that root. Read and Delete return quietly when a subkey is
 * missing, while Write creates missing subkeys beneath the last one it reached.
 */
using System;
using Microsoft.Win32;

namespace FileAssociation
{
	internal class RegistryWrapper
	{
		public RegistryWrapper() {
		}
		public object Read(string path, string valueName) {
			RegistryKey key = Registry.ClassesRoot;
			string[] parts = path.Split('\\');
			if(parts == null || parts.Length == 0) {
				return null;
			}
			for(int i = 0; i < parts.Length; i++) {
				key = key.OpenSubKey(parts[i]);
				if(key == null) {
					return null;
				}
				if(i == parts.Length - 1) {
					// Environment references in the value are returned as stored, not expanded.
					return key.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
				}
			}
			return null;
		}
		public void Write(string path, string valueName, object value) {
			RegistryKey key = Registry.ClassesRoot;
			RegistryKey parent = key;
			string[] parts = path.Split('\\');
			if(parts == null || parts.Length == 0) {
				return;
			}
			for(int i = 0; i < parts.Length; i++) {
				key = key.OpenSubKey(parts[i], true);
				if(key == null) {
					// parent is the key opened or created on the previous step, starting at the
					// root, so missing levels are created one by one.
					key = parent.CreateSubKey(parts[i]);
				}
				if(i == parts.Length - 1) {
					if(value is string) {
						key.SetValue(valueName, value.ToString());
					}else if(value is uint || value.GetType().IsEnum) {
						object current = key.GetValue(valueName, null);
						if(current == null) {
							key.SetValue(valueName, value, RegistryValueKind.DWord);
						}else{
							RegistryValueKind kind = key.GetValueKind(valueName);
							if(kind == RegistryValueKind.DWord) {
								key.SetValue(valueName, value, RegistryValueKind.DWord);
							}else if(kind == RegistryValueKind.Binary) {
								uint number = (uint)value;
								byte[] bytes = new byte[4];
								bytes[0] = (byte)(number & 0xFF);
								bytes[1] = (byte)((number & 0xFF00) >> 8);
								bytes[2] = (byte)((number & 0xFF0000) >> 16);
								bytes[3] = (byte)((number & 0xFF000000) >> 24);
								key.SetValue(valueName, bytes, RegistryValueKind.Binary);
							}else if(kind == RegistryValueKind.String) {
								key.SetValue(valueName, "x" + ((uint)value).ToString("X8"));
							}
						}
					}else if(value is Guid) {
						// Format B writes the GUID in braces with hyphens.
						key.SetValue(valueName, ((Guid)value).ToString("B"));
					}
				}
				parent = key;
			}
			if(key != null) {
				key.Close();
			}
		}
		public void Delete(string path, string valueName) {
			RegistryKey key = Registry.ClassesRoot;
			string[] parts = path.Split('\\');
			if(parts == null || parts.Length == 0) {
				return;
			}
			for(int i = 0; i < parts.Length; i++) {
				key = key.OpenSubKey(parts[i], true);
				if(key == null) {
					return;
				}
				if(i == parts.Length - 1) {
					// false means a missing value raises no exception.
					key.DeleteValue(valueName, false);
				}
			}
		}
	}
}
