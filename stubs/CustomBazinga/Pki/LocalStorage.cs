// Stand-in for Lantevan.CustomBazinga (the maker's PKI library, not available): where the stand-in
// keeps its key containers and links, under the user's local application data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Lantevan.CustomBazinga.Pki
{
    /// <summary>
    /// Файлы стенда: небольшие текстовые файлы "имя=значение" в папке
    /// LocalApplicationData/Lantevan/CustomBazinga.
    /// </summary>
    internal static class LocalStorage
    {
        private const int MaxReadableNameLength = 64;

        /// <summary>
        /// Возвращает (и создает) папку хранилища.
        /// </summary>
        public static string GetFolder(params string[] parts)
        {
            var root = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Lantevan", "CustomBazinga");
            var folder = Path.Combine(new[] { root }.Concat(parts).ToArray());
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Делает безопасное имя файла из произвольного имени (например, имени контейнера, которое на
        /// Windows является путем): последняя часть имени без лишних символов и хэш всего имени.
        /// </summary>
        public static string ToFileName(string name)
        {
            var lastPart = name.Split('\\', '/').Last();
            var readable = new string(lastPart.Select(c => char.IsLetterOrDigit(c) || c == '-' || c == '_' ? c : '_').ToArray());
            if (readable.Length > MaxReadableNameLength)
            {
                readable = readable.Substring(0, MaxReadableNameLength);
            }
            return readable + "-" + ToHex(Sha256(Encoding.UTF8.GetBytes(name))).Substring(0, 16);
        }

        public static byte[] Sha256(byte[] data)
        {
            using (var sha = SHA256.Create())
            {
                return sha.ComputeHash(data);
            }
        }

        public static string ToHex(byte[] data)
        {
            return string.Concat(data.Select(b => b.ToString("x2")));
        }

        /// <summary>
        /// Записывает значения в новый файл.
        /// </summary>
        /// <param name="overwrite">Разрешить замену существующего файла.</param>
        public static void Write(string path, IEnumerable<KeyValuePair<string, string>> values, bool overwrite)
        {
            var text = string.Concat(values.Select(x => x.Key + "=" + x.Value + "\n"));
            using (var stream = new FileStream(path, overwrite ? FileMode.Create : FileMode.CreateNew, FileAccess.Write))
            using (var writer = new StreamWriter(stream, new UTF8Encoding(false)))
            {
                writer.Write(text);
            }
        }

        /// <summary>
        /// Читает значения из файла.
        /// </summary>
        public static Dictionary<string, string> Read(string path)
        {
            return File.ReadAllLines(path, Encoding.UTF8)
                .Where(x => x.Contains("="))
                .Select(x => x.Split(new[] { '=' }, 2))
                .ToDictionary(x => x[0], x => x[1]);
        }

        /// <summary>
        /// Значения, по которым восстанавливаются параметры контейнера.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, string>> FromCspParameters(CspParameters parameters)
        {
            yield return new KeyValuePair<string, string>("ProviderName", parameters.ProviderName);
            yield return new KeyValuePair<string, string>("ProviderType", parameters.ProviderType.ToString());
            yield return new KeyValuePair<string, string>("KeyContainerName", parameters.KeyContainerName);
            yield return new KeyValuePair<string, string>("KeyNumber", parameters.KeyNumber.ToString());
        }

        public static CspParameters ToCspParameters(IDictionary<string, string> values)
        {
            return new CspParameters(int.Parse(values["ProviderType"]), values["ProviderName"], values["KeyContainerName"])
            {
                KeyNumber = int.Parse(values["KeyNumber"])
            };
        }
    }
}
