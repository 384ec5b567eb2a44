/*
 * Rewrites the access list of a folder or a file: full-control allow rules for Everyone and Users
 * are removed, and a rule granting the current user full control is added. Each method reads the
 * current security descriptor and edits it in memory. Nothing changes on disk until the final
 * SetAccessControl call, so an exception in an earlier step leaves the object as it was.
 */
using System.IO;
using System.Security.AccessControl;

namespace CybeLix.RenbeNor
{
    public static class FileAccessHelper
    {
        /// <summary>
        /// 添加文件完全访问控制
        /// </summary>
        /// <param name="dirPath">文件夹路径</param>
        public static void AddSecurityControllFolder(string dirPath)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(dirPath);
            DirectorySecurity dirSecurity = dirInfo.GetAccessControl();
            // With these inheritance flags the rules cover the folder, its subfolders and its
            // files. RemoveSpecific removes only rules that match exactly, so an Everyone or Users
            // rule with other rights or other inheritance stays in place.
            var inherits = InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit;
            FileSystemAccessRule rule_Everyone = new FileSystemAccessRule("Everyone", FileSystemRights.FullControl, inherits, PropagationFlags.None, AccessControlType.Allow);
            FileSystemAccessRule rule_Users = new FileSystemAccessRule("Users", FileSystemRights.FullControl, inherits, PropagationFlags.None, AccessControlType.Allow);
            FileSystemAccessRule rule_User = new FileSystemAccessRule(Environment.UserName, FileSystemRights.FullControl, inherits, PropagationFlags.None, AccessControlType.Allow);
            bool isSucess = false;
            dirSecurity.ModifyAccessRule(AccessControlModification.RemoveSpecific, rule_Everyone, out isSucess);
            dirSecurity.ModifyAccessRule(AccessControlModification.RemoveSpecific, rule_Users, out isSucess);
            dirSecurity.ModifyAccessRule(AccessControlModification.Add, rule_User, out isSucess);
            dirInfo.SetAccessControl(dirSecurity);
        }

        /// <summary>
        /// 添加文件完全访问控制
        /// </summary>
        /// <param name="filePath">文件路径</param>
        public static void AddSecurityControllFile(string filePath)
        {
            FileInfo fileInfo = new FileInfo(filePath);
            FileSecurity fileSecurity = fileInfo.GetAccessControl();
            // These rules carry no inheritance flags, and a rule that does not match exactly is
            // left untouched.
            fileSecurity.RemoveAccessRuleSpecific(new FileSystemAccessRule("Everyone", FileSystemRights.FullControl, AccessControlType.Allow));
            fileSecurity.RemoveAccessRuleSpecific(new FileSystemAccessRule("Users", FileSystemRights.FullControl, AccessControlType.Allow));
            fileSecurity.AddAccessRule(new FileSystemAccessRule(Environment.UserName, FileSystemRights.FullControl, AccessControlType.Allow));
            fileInfo.SetAccessControl(fileSecurity);
        }
    }
}
