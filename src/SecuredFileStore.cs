/*
 * Writes bytes, streams or text to a file through deflate compression and then Rijndael
 * encryption, and reads them back through the reverse chain. Each instance builds one stream chain
 * for a single read or write and is used only inside a using block by the static helpers. The key
 * and IV are derived from the device's unique identifier, so a file can only be decrypted on the
 * device that wrote it. When enabled is false, Stream exposes the raw file and the same helpers
 * read and write plain bytes. Optional backup helpers rename the existing file to ".bak" before a
 * write and move it back on restore.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using UnityEngine;

internal class SecuredFileStore : IDisposable {
    /// <summary>
    /// Must have the same value when a file is read as when it was written, because one format
    /// cannot be read as the other.
    /// </summary>
    public static bool enabled = true;

    private static readonly byte[] salt = {0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00};
    private static readonly System.Text.Encoding defaultEncoding = new System.Text.UTF8Encoding(false);

    /// <summary>
    /// The chain is fs, then cs, then zs. Writes pass through deflate, then encryption, then the
    /// file, and reads go the opposite way.
    /// </summary>
    private readonly SymmetricAlgorithm cryptoProvider;
    private readonly Stream fs;
    private readonly Stream cs;
    private readonly Stream zs;

    private SecuredFileStore(FileInfo fileInfo, bool isDecryption) {
        cryptoProvider = Rijndael.Create();

        string deviceKey = SystemInfo.deviceUniqueIdentifier;
        // Uses the same password and salt for every file on one device, so every file shares the
        // same key and IV.
        Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(deviceKey, salt);

        // The 32 key bytes and then 16 IV bytes come from one derived sequence, so changing the
        // order or the sizes changes both values and old files no longer decrypt.
        cryptoProvider.Key = key.GetBytes(32);
        cryptoProvider.IV  = key.GetBytes(16);

        if (isDecryption) {
            // FileMode.Open needs an existing file. The public decrypt helpers check Exists before
            // they get here.
            fs = fileInfo.Open(FileMode.Open, FileAccess.Read);

            if (enabled) {
                cs = new CryptoStream(fs, cryptoProvider.CreateDecryptor(), CryptoStreamMode.Read);
                zs = new InflaterInputStream(cs);
            }
            else {
                cs = null;
                zs = null;
            }
        }
        else {
            // FileMode.Create truncates any existing file, so a failed write leaves it damaged
            // unless a backup was made first.
            fs = fileInfo.Open(FileMode.Create, FileAccess.Write);

            if (enabled) {
                cs = new CryptoStream(fs, cryptoProvider.CreateEncryptor(), CryptoStreamMode.Write);
                zs = new DeflaterOutputStream(cs);
            }
            else {
                cs = null;
                zs = null;
            }
        }
    }

    /// <summary>
    /// Disposal goes outward from zs, so the deflater's last block reaches cs, cs writes its final
    /// padded block, and only then is the file closed.
    /// </summary>
    void IDisposable.Dispose() {
        if (zs != null) {
            zs.Dispose();
        }

        if (cs != null) {
            cs.Dispose();
        }

        if (fs != null) {
            fs.Dispose();
        }

        if (cryptoProvider != null) {
            ((IDisposable)cryptoProvider).Dispose();
        }
    }

    public Stream Stream {
        // Returns the top of the chain, or the raw file stream when encryption is disabled.
        get { return enabled ? zs : fs; }
    }

    /// <summary>
    /// Copies through a 4096-byte buffer rented from the pool and returns it in finally, even if
    /// the copy throws.
    /// </summary>
    private static void CopyStream(Stream input, Stream output, int bufferLength = 4096) {
        byte[] buffer = null;

        try {
            buffer = ObjectPools.ArrayPool.Rent<byte>(bufferLength, false);
            ICSharpCode.SharpZipLib.Core.StreamUtils.Copy(input, output, buffer);
        } finally {
            ObjectPools.ArrayPool.Return(buffer, false, false);
        }
    }

    /// <summary>
    /// Moves the existing file to name + ".bak", deleting any older backup first. MoveTo repoints
    /// the FileInfo it is called on to the ".bak" path, so a fresh FileInfo for the original name
    /// is returned to be written. On any error it logs and returns the input unchanged.
    /// </summary>
    public static FileInfo CreateBackupFile(FileInfo fileInfo) {
        try {
            string fileName        = fileInfo.FullName;
            string backupFileName  = fileName + ".bak";
            FileInfo backupFileInfo = new FileInfo(backupFileName);

            if (backupFileInfo.Exists) {
                backupFileInfo.Delete();
            }

            if (fileInfo.Exists) {
                fileInfo.MoveTo(backupFileInfo.FullName);
                return new FileInfo(fileName);
            }

            return fileInfo;
        }
        catch (Exception e) {
            Debug.LogErrorFormat("Failed to create backup file: {0}", e.Message);
            return fileInfo;
        }
    }

    /// <summary>
    /// Deletes the current file and moves the ".bak" back to the original name. After the move, the
    /// returned object points at the original path. With no backup, it still points at the missing
    /// ".bak" path.
    /// </summary>
    public static FileInfo RestoreBackupFile(FileInfo fileInfo) {
        string fileName        = fileInfo.FullName;
        string backupFileName  = fileName + ".bak";
        FileInfo backupFileInfo = new FileInfo(backupFileName);

        if (fileInfo.Exists) {
            fileInfo.Delete();
        }

        if (backupFileInfo.Exists) {
            backupFileInfo.MoveTo(fileName);
        }

        return backupFileInfo;
    }

    /// <summary>
    /// A null or empty name writes nothing.
    /// </summary>
    public static void EncryptToFile(string fileName, byte[] rawContent, bool createBackup = false) {
        if (string.IsNullOrEmpty(fileName)) {
            return;
        }

        EncryptToFile(new FileInfo(fileName), rawContent, createBackup);
    }

    public static void EncryptToFile(FileInfo fileInfo, byte[] rawContent, bool createBackup = false) {
        if (fileInfo == null) {
            return;
        }

        if (createBackup) {
            fileInfo = CreateBackupFile(fileInfo);
        }

        // The bytes are flushed through deflate and encryption when the using block disposes the
        // chain.
        using (SecuredFileStore wrapper = new SecuredFileStore(fileInfo, false)) {
            wrapper.Stream.Write(rawContent, 0, rawContent.Length);
        }
    }

    public static void EncryptToFile(string fileName, Stream stream, bool createBackup = false) {
        if (string.IsNullOrEmpty(fileName)) {
            return;
        }

        EncryptToFile(new FileInfo(fileName), stream, createBackup);
    }

    public static void EncryptToFile(FileInfo fileInfo, Stream stream, bool createBackup = false) {
        if (fileInfo == null) {
            return;
        }

        if (createBackup) {
            fileInfo = CreateBackupFile(fileInfo);
        }

        using (SecuredFileStore wrapper = new SecuredFileStore(fileInfo, false)) {
            // Copies from the input stream's current position to its end.
            CopyStream(stream, wrapper.Stream);
        }
    }

    public static void EncryptToFile(string fileName, string rawContent, System.Text.Encoding encoding = null, bool createBackup = false) {
        if (string.IsNullOrEmpty(fileName)) {
            return;
        }

        EncryptToFile(new FileInfo(fileName), rawContent, encoding, createBackup);
    }

    public static void EncryptToFile(FileInfo fileInfo, string rawContent, System.Text.Encoding encoding = null, bool createBackup = false) {
        if (fileInfo == null) {
            return;
        }

        if (createBackup) {
            fileInfo = CreateBackupFile(fileInfo);
        }

        // Disposing the writer flushes the text into the chain before the chain itself is
        // disposed. Null encoding means UTF-8 without a byte-order mark.
        using (SecuredFileStore wrapper = new SecuredFileStore(fileInfo, false))
        using (StreamWriter writer = new StreamWriter(wrapper.Stream, encoding ?? defaultEncoding)) {
            writer.Write(rawContent);
        }
    }

    public static byte[] DecryptFromFile(string fileName) {
        if (string.IsNullOrEmpty(fileName)) {
            return new byte[0];
        }

        return DecryptFromFile(new FileInfo(fileName));
    }

    /// <summary>
    /// A missing file gives an empty array rather than an exception.
    /// </summary>
    public static byte[] DecryptFromFile(FileInfo fileInfo) {
        if (fileInfo == null || !fileInfo.Exists) {
            return new byte[0];
        }

        using (SecuredFileStore wrapper = new SecuredFileStore(fileInfo, true))
        using (MemoryStream output = new MemoryStream()) {
            CopyStream(wrapper.Stream, output);
            return output.ToArray();
        }
    }

    public static string DecryptFromFileAsString(string fileName, System.Text.Encoding encoding = null) {
        if (string.IsNullOrEmpty(fileName)) {
            return string.Empty;
        }

        return DecryptFromFileAsString(new FileInfo(fileName), encoding);
    }

    /// <summary>
    /// A missing file gives an empty string, and the reader's encoding must match the one used to
    /// write.
    /// </summary>
    public static string DecryptFromFileAsString(FileInfo fileInfo, System.Text.Encoding encoding = null) {
        if (fileInfo == null || !fileInfo.Exists) {
            return string.Empty;
        }

        using (SecuredFileStore wrapper = new SecuredFileStore(fileInfo, true))
        using (StreamReader reader = new StreamReader(wrapper.Stream, encoding ?? defaultEncoding)) {
            return reader.ReadToEnd();
        }
    }
}
