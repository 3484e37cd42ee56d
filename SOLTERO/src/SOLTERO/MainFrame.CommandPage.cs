/*
 * Runs the command page of the main form: a tree of script folders and XML script files under
 * solteroConfig.scriptRootPath, and an editor whose controls mirror the parameters held by
 * commandFileMgr. The tree is built recursively from disk, and each node keeps its full path in
 * Tag. CommandPageRfresh rebuilds the tree only when a flattened listing of the root differs from
 * the one kept in scriptPathes, and it reselects the earlier node by its path. Context-menu
 * handlers act on rightClickedScriptTreeNode, which the right-click handler sets first. Each place
 * that replaces commandFileMgr then calls InitCommandParameters, which turns off bCommandPageInit
 * so the change handlers don't write values back while the controls are filled.
 */
#region Using directives

using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using DTOEM;
using GALVEVO;

#endregion

namespace SOLTERO
{
    public partial class MainFrame : System.Windows.Forms.Form
    {
        #region 初始化
        // 获取最大线程数.
        private decimal GetMaxTaskNum()
        {
            // 获取保存的值,如果不存在,则使用默认值.
            decimal value = configFileMgr.GetDataTransportSettings(GalvevoConstants.strMaxTaskNum, defaultData.MaxTaskNum);
            // Clamps the saved setting into the numMaxTaskNum range, so a hand-edited or
            // out-of-date config value can't fall outside what the control accepts. For example,
            // with a range of 1 to 64, a stored 0 becomes 1 and a stored 100 becomes 64.
            if (value < numMaxTaskNum.Minimum)
            {
                value = numMaxTaskNum.Minimum;
            }
            if (value > numMaxTaskNum.Maximum)
            {
                value = numMaxTaskNum.Maximum;
            }

            return value;
        }

        // 获取最大路径成对条目数.
        private decimal GetMaxSTPairs()
        {
            // 获取保存的值,如果不存在,则使用默认值.
            decimal value = configFileMgr.GetDataTransportSettings(GalvevoConstants.strMaxSourceTargetPairs, defaultData.MaxSourceTargetPairs);
            // Clamps the saved pair count into the numMaxSTPairs range in the same way as the task
            // count.
            if (value < numMaxSTPairs.Minimum)
            {
                value = numMaxSTPairs.Minimum;
            }
            if (value > numMaxSTPairs.Maximum)
            {
                value = numMaxSTPairs.Maximum;
            }

            return value;
        }

        // 获取最大路径长度.
        private decimal GetMaxPathLength()
        {
            // 获取保存的值,如果不存在,则使用默认值.
            decimal value = configFileMgr.GetDataTransportSettings(GalvevoConstants.strMaxPathLength, defaultData.MaxPathLength);
            // Clamps the saved path length into the numMaxPathLength range in the same way.
            if (value < numMaxPathLength.Minimum)
            {
                value = numMaxPathLength.Minimum;
            }
            if (value > numMaxPathLength.Maximum)
            {
                value = numMaxPathLength.Maximum;
            }

            return value;
        }
        #endregion

        #region 命令页
        // 命令页初始化.
        private void CommandPageInit()
        {
            // The blank task made by UpdateScriptRootPath takes the page's parameters and pairs.
            InitCommandParameters();
        }
        #endregion

        #region 脚本树
        // 从文件/文件夹路径里获取名字.
        private string GetNameFromPath(string path)
        {
            // Starts from the whole path, so input with no separator is treated as a bare name and
            // only loses its extension. Trace: "C:\Scripts\Backup.xml" gives "Backup", and
            // "C:\Scripts\" gives "Scripts". The path must not be empty, because the next line
            // reads its last character.
            string name = path;

            // Drops one trailing separator first, so that LastIndexOfAny finds the separator in
            // front of the last segment and not the trailing one.
            if (path[path.Length - 1] == '\\' || path[path.Length - 1] == '/')
            {
                path = path.Substring(0, path.Length - 1);
            }

            char[] slash = { '\\', '/' };
            int i = path.LastIndexOfAny(slash);
            if (i > -1)
            {
                name = path.Substring(i + 1, path.Length - i - 1);
            }

            // Cuts at the last dot only, so "a.b.xml" yields "a.b".
            i = name.LastIndexOf('.');
            if (i > -1)
            {
                return name.Substring(0, i);
            }

            return name;
        }

        /// <summary>
        /// Returns the text after the last dot, or "" when there is none; "Job.XML" gives "XML".
        /// Callers compare the result to "xml" without regard to case.
        /// </summary>
        private string GetExtention(string path)
        {
            int i = path.LastIndexOf(".");
            if (i > -1)
            {
                return path.Substring(i + 1, path.Length - i - 1);
            }

            return "";
        }

        // 命令界面切换.
        private bool SaveChange()
        {
            // Returns false only when the user picks Cancel, and callers then drop the switch they
            // were about to make. Yes saves first. No returns true without saving, so the edits
            // are lost when the caller replaces commandFileMgr.
            if (commandFileMgr.Changed)
            {
                DialogResult dlgRst = MessageBox.Show(CppWraper.RcmgrGetstring("GUI", "STR_GUI_SAVE_SCRIPT_CHANGE"),
                    OEMConstants.VERS_PRODUCTNAME_SHORT_STR, MessageBoxButtons.YesNoCancel);

                if (dlgRst == DialogResult.Cancel)
                {
                    return false;
                }
                else if (dlgRst == DialogResult.Yes)
                {
                    commandFileMgr.Save();
                }
            }

            return true;
        }

        private void EnableScript(bool bEnable)
        {
            // Turns the parameter group and the Save, Save As and Execute buttons on or off
            // together, so no script action is available while editing is off.
            grpScript.Enabled = bEnable;
            btnSave.Enabled = bEnable;
            btnSaveAs.Enabled = bEnable;
            btnExecute.Enabled = bEnable;
        }

        // 命令页刷新.
        private void InitCommandScriptTreeView()
        {
            // The root folder is created when it is missing, so the tree always gets a root node
            // whose Tag holds the full root path.
            string path = solteroConfig.scriptRootPath;

            tvScript.Nodes.Clear();
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                rootScriptFolderName = GetNameFromPath(path);
                TreeNode parent = new TreeNode(rootScriptFolderName, folderImageIndex, folderImageIndex);
                parent.ContextMenuStrip = cmsFolder;
                parent.Tag = path;
                tvScript.Nodes.Add(parent);
                // Fills the whole tree under the root before anything is selected. Folders come
                // before files at each level, which is the order AddSortedNode relies on.
                AddNodes(parent, path);

                // scriptPathes is filled here only on the first build. CommandPageRfresh stores
                // the new listing before it calls this method, so that listing is not fetched
                // twice.
                if (scriptPathes.Count == 0)
                {
                    FetchFiles(ref scriptPathes, path);
                }
            }
            catch (System.Exception exc)
            {
                // A failure here is only logged. The tree can then be left without nodes.
                CppWraper.LogException(exc);
            }
        }

        // 添加节点.
        private void AddNodes(TreeNode parent, string path)
        {
            // Each subfolder node is filled recursively before it is attached to its parent, so
            // the finished subtree is added in one step.
            try
            {
                // Add all the subfolders.
                string[] subs = Directory.GetDirectories(path);
                string folder;
                TreeNode subparent;
                foreach (string sub in subs)
                {
                    folder = GetNameFromPath(sub);
                    subparent = new TreeNode(folder, folderImageIndex, folderImageIndex);
                    AddNodes(subparent, sub);
                    subparent.ContextMenuStrip = cmsFolder;
                    subparent.Tag = sub;
                    parent.Nodes.Add(subparent);
                }

                // Add all the files.
                string[] scripts = Directory.GetFiles(path);
                string extention, script;
                TreeNode child;
                foreach (string s in scripts)
                {
                    extention = GetExtention(s);
                    // Only files with the xml extension, in any case, become script nodes.
                    // FetchFiles lists every file, so a change to any other file still triggers a
                    // rebuild.
                    if (String.Compare(extention, "xml", true) == 0)
                    {
                        script = GetNameFromPath(s);
                        child = new TreeNode(script, fileImageIndex, fileImageIndex);
                        child.ContextMenuStrip = cmsScript;
                        child.Tag = s;
                        parent.Nodes.Add(child);
                    }
                }
            }
            catch (System.Exception exc)
            {
                CppWraper.LogException(exc);
            }
        }

        // 以tick为周期,刷新命令页.
        private void CommandPageRfresh()
        {
            // 获取脚本文件根目录.
            string path = solteroConfig.scriptRootPath;
            // Called on each timer tick. It lists the root again and rebuilds the tree only when
            // the set of entries has changed, so the user's expanded and selected state survives
            // ticks with no change.
            try
            {
                // 如果根目录已经存在.
                if (Directory.Exists(path))
                {
                    List<FileInfo> newItemList = new List<FileInfo>();
                    FetchFiles(ref newItemList, path);

                    if (!IsFilesSame(scriptPathes, newItemList))
                    {
                        // The new listing is stored before the rebuild, so
                        // InitCommandScriptTreeView sees a non-empty list and doesn't fetch it
                        // again.
                        scriptPathes = newItemList;

                        // 记录当前被选中的树节点.
                        if (tvScript.SelectedNode != null)
                        {
                            // selectedNodePath is a field and is only written when a node is
                            // selected, so a path recorded on an earlier rebuild is reused if
                            // nothing is selected now.
                            selectedNodePath = (string)tvScript.SelectedNode.Tag;
                        }

                        // 重新初始化命令树.
                        InitCommandScriptTreeView();

                        // 如果在刷新之前树节点被选中,则把刷新后的改树节点设为选中.
                        if (selectedNodePath.Length != 0)
                        {
                            // The selection is restored by matching the stored path against node
                            // Tags in the rebuilt tree. If that path no longer exists, nothing is
                            // selected.
                            TreeNode root = tvScript.Nodes[0];
                            TreeNode n = FindNode(root, selectedNodePath);
                            if (n != null)
                            {
                                tvScript.SelectedNode = n;
                            }
                        }
                    }
                }
            }
            catch (System.Exception exc)
            {
                CppWraper.LogException(exc);
            }
        }

        // 取树下的所有文件夹和文件.
        private void FetchFiles(ref List<FileInfo> list, string path)
        {
            // Depth-first listing: each folder entry is added and then its contents, and the files
            // of a folder come after all of its subfolders. An error inside one subfolder is
            // caught by that recursive call, so its siblings are still listed.
            try
            {
                // Add all the subfolders.
                string[] subs = Directory.GetDirectories(path);
                FileInfo item;
                foreach (string sub in subs)
                {
                    item = new FileInfo(sub, true);
                    list.Add(item);

                    FetchFiles(ref list, sub);
                }

                // Add all the files.
                string[] scripts = Directory.GetFiles(path);
                FileInfo child;
                foreach (string s in scripts)
                {
                    child = new FileInfo(s, false);
                    list.Add(child);
                }
            }
            catch (System.Exception exc)
            {
                CppWraper.LogException(exc);
            }
        }

        // 检查文件列表是否发生变化.
        private bool IsFilesSame(List<FileInfo> list1, List<FileInfo> list2)
        {
            // Works on copies, so both caller lists stay unchanged. Each entry is paired with one
            // equal entry (same path and folder flag) and both are removed. The lists count as the
            // same only if nothing is left unpaired. So [a, b] and [b, a] match, but [a] and [a,
            // a] don't. Paths are compared with ==, which is ordinal and case-sensitive.
            List<FileInfo> l1 = new List<FileInfo>(list1);
            List<FileInfo> l2 = new List<FileInfo>(list2);
            for (int i = l1.Count - 1; i >= 0; i--)
            {
                for (int j = l2.Count - 1; j >= 0; j--)
                {
                    if (l1[i].path == l2[j].path && l1[i].bFolder == l2[j].bFolder)
                    {
                        l1.RemoveAt(i);
                        l2.RemoveAt(j);
                        break;
                    }
                }
            }

            if (l1.Count == 0 && l2.Count == 0)
            {
                return true;
            }

            return false;
        }

        // 找到树节点.
        private TreeNode FindNode(TreeNode parent, string selectedNodePath)
        {
            // Depth-first search that returns the first node whose Tag equals the given path
            // exactly, or null if none does.
            if (parent == null)
            {
                return null;
            }

            if ((string)parent.Tag == selectedNodePath)
            {
                return parent;
            }

            TreeNode rst = null;
            foreach (TreeNode node in parent.Nodes)
            {
                rst = FindNode(node, selectedNodePath);
                if (rst != null)
                {
                    break;
                }
            }

            return rst;
        }

        // 脚本树节点鼠标单击.
        private void tvScript_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            try
            {
                // A right click only records the node. The folder and script context-menu handlers
                // then act on rightClickedScriptTreeNode.
                if (e.Button == MouseButtons.Right)
                {
                    rightClickedScriptTreeNode = e.Node;
                }
                else if (e.Button == MouseButtons.Left)
                {
                    //如果是脚本文件对应的节点,则载入脚本文件.
                    if (e.Node.ImageIndex == fileImageIndex)
                    {
                        EnableScript(true);

                        // 如果选中了其他脚本,且命令界面的修改已处理,则载入脚本.
                        if (e.Node.Text != textOperationName.Text && SaveChange())
                        {
                            try
                            {
                                // 获取文件全路径名.
                                string fullName = (string)e.Node.Tag;

                                // 载入新配置文件.
                                commandFileMgr = new CommandFileMgr(fullName);

                                // 重新初始化命令参数.
                                InitCommandParameters();

                                // 如果选中的脚本与文件名不同.
                                if (textOperationName.Text != e.Node.Text)
                                {
                                    // 重置操作名.
                                    textOperationName.Text = e.Node.Text;
                                    commandFileMgr.SetParameter("OperationName", e.Node.Text);
                                }
                            }
                            catch (System.Exception exc)
                            {
                                CppWraper.LogException(exc);
                            }
                        }
                    }
                    else
                    {
                        // 如果命令界面有修改,则保存修改.
                        if (SaveChange())
                        {
                            // Clicking a folder closes the script and shows a blank one.
                            // InitCommandParameters turns editing back on at its end, so
                            // EnableScript(false) has to come after it.
                            commandFileMgr = new CommandFileMgr("");

                            // 重新初始化命令参数.
                            InitCommandParameters();
                        }

                        EnableScript(false);
                    }
                }
            }
            catch (System.Exception exc)
            {
                CppWraper.LogException(exc);
            }
        }

        // 脚本树右键菜单——新建文件夹.
        private void tsmiNewFolder_Click(object sender, EventArgs e)
        {
            // Asks for a folder name, with the folder flag set on the dialog, and stops if the
            // user cancels.
            NewNameDlg dlg = new NewNameDlg(true);
            dlg.ShowDialog();
            if (dlg.DialogResult == DialogResult.Cancel)
            {
                return;
            }
            try
            {
                // Only the direct children of the right-clicked folder are checked, without regard
                // to case, and only against other folders.
                if (IsExist(dlg.NewName, true))
                {
                    MessageBox.Show(String.Format(
                        CppWraper.RcmgrGetstring("GUI_ERR_FOLDER_EXIST"), dlg.NewName));
                }
                else
                {
                    //获取父文件夹的完全路径名.
                    string fullName = (string)rightClickedScriptTreeNode.Tag;
                    // The new folder goes directly under the right-clicked folder's path.
                    // AddSortedNode then places it among its sibling folders and selects it.
                    fullName = fullName + "\\" + dlg.NewName;

                    Directory.CreateDirectory(fullName);

                    TreeNode node = new TreeNode(dlg.NewName, folderImageIndex, folderImageIndex);
                    node.ContextMenuStrip = cmsFolder;
                    node.Tag = fullName;
                    AddSortedNode(rightClickedScriptTreeNode, node, true);
                }
            }
            catch (System.Exception exc)
            {
                CppWraper.LogException(exc);
            }
        }

        // 创建新脚本文件.
        private void tsmiNewScript_Click(object sender, EventArgs e)
        {
            // Unsaved edits are handled first. Returning false from SaveChange leaves the current
            // script open and shows no dialog.
            if (SaveChange())
            {
                NewNameDlg dlg = new NewNameDlg(false);
                dlg.ShowDialog();
                if (dlg.DialogResult == DialogResult.Cancel)
                {
                    return;
                }

                try
                {
                    if (IsExist(dlg.NewName, false))
                    {
                        MessageBox.Show(String.Format(
                            CppWraper.RcmgrGetstring("GUI_ERR_FILE_EXIST"), dlg.NewName));
                    }
                    else
                    {
                        // 重新初始化CommandFileMgr变量.
                        commandFileMgr = new CommandFileMgr("");

                        // 初始化命令界面.
                        InitCommandParameters();

                        // 设置变更标志.
                        commandFileMgr.Changed = true;

                        //获取父文件夹的完全路径名.
                        string fullName = (string)rightClickedScriptTreeNode.Tag;
                        fullName = fullName + "\\" + dlg.NewName + ".xml";
                        commandFileMgr.FileName = fullName;

                        // 上面创建了命令参数界面,然后保存它.
                        commandFileMgr.Save();

                        // 初始化命令参数界面.
                        textOperationName.Text = dlg.NewName;

                        TreeNode node = new TreeNode(dlg.NewName, fileImageIndex, fileImageIndex);
                        node.ContextMenuStrip = cmsScript;
                        node.Tag = fullName;
                        AddSortedNode(rightClickedScriptTreeNode, node, false);
                    }
                }
                catch (System.Exception exc)
                {
                    CppWraper.LogException(exc);
                }
            }
        }

        // 删除文件夹(包括文件夹下的文件).
        private void tsmiDeleteFolder_Click(object sender, EventArgs e)
        {
            try
            {
                //获取文件夹的完全路径名.
                string fullName = (string)rightClickedScriptTreeNode.Tag;
                // Deletes the folder and everything under it. If the delete throws, the catch
                // skips the node removal, so the tree still shows what is on disk.
                Directory.Delete(fullName, true);

                rightClickedScriptTreeNode.Remove();
            }
            catch (System.Exception exc)
            {
                CppWraper.LogException(exc);
            }
        }

        // 打开脚本.
        private void tsmiOpen_Click(object sender, EventArgs e)
        {
            // 如果命令界面有修改,则保存修改.
            if (SaveChange())
            {
                // Same loading steps as a left click on a script node, but it always reloads, even
                // when the script is already open.
                try
                {
                    // 获取文件全路径名.
                    string fullName = (string)rightClickedScriptTreeNode.Tag;

                    // 载入新配置文件.
                    commandFileMgr = new CommandFileMgr(fullName);

                    // 重新初始化命令参数.
                    InitCommandParameters();

                    // 如果选中的脚本与文件名不同.
                    if (textOperationName.Text != rightClickedScriptTreeNode.Text)
                    {
                        // 重置操作名.
                        textOperationName.Text = rightClickedScriptTreeNode.Text;
                        commandFileMgr.SetParameter("OperationName", rightClickedScriptTreeNode.Text);
                    }
                }
                catch (System.Exception exc)
                {
                    CppWraper.LogException(exc);
                }
            }
        }

        // 删除脚本.
        private void tsmiDelete_Click(object sender, EventArgs e)
        {
            try
            {
                // 保存脚本文件名.
                string scriptName = rightClickedScriptTreeNode.Text;

                // 获取要删除文件的完全路径名.
                string fullName = (string)rightClickedScriptTreeNode.Tag;

                // 删除脚本文件.
                File.Delete(fullName);

                // The node is removed only after File.Delete has succeeded. No save prompt is
                // shown.
                rightClickedScriptTreeNode.Remove();

                // If the deleted script is the one being edited, matched by operation name, the
                // editor is reset to a blank script and any unsaved edits are dropped.
                if (scriptName == textOperationName.Text)
                {
                    commandFileMgr = new CommandFileMgr("");

                    // 重新初始化命令参数.
                    InitCommandParameters();
                }
            }
            catch (System.Exception exc)
            {
                CppWraper.LogException(exc);
            }
        }

        // 重命名.
        private void Rename_Click(object sender, EventArgs e)
        {
            try
            {
                // The root node has no Parent, so it can't be renamed. LabelEdit is turned on only
                // for this edit, and tvScript_AfterLabelEdit turns it off again.
                if (rightClickedScriptTreeNode != null && rightClickedScriptTreeNode.Parent != null)
                {
                    tvScript.LabelEdit = true;
                    if (!rightClickedScriptTreeNode.IsEditing)
                    {
                        rightClickedScriptTreeNode.BeginEdit();
                    }
                }
                else
                {
                    MessageBox.Show(CppWraper.RcmgrGetstring("GUI_ERR_NO_TREE_NODE_SELECTED"), OEMConstants.VERS_PRODUCTNAME_SHORT_STR);
                }
            }
            catch (System.Exception exc)
            {
                CppWraper.LogException(exc);
            }
        }

        // 重命名完成.
        private void tvScript_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            TreeNode node = e.Node;
            try
            {
                // Label is null when the user cancels the edit or leaves the text unchanged.
                // Nothing is renamed then, and LabelEdit stays on.
                if (e.Label != null)
                {
                    if (e.Label.Length > 0)
                    {
                        // During AfterLabelEdit, node.Text still holds the old name, which the
                        // path arithmetic below depends on.
                        if (node.ImageIndex == folderImageIndex)
                        {
                            // 计算新的目录路径.
                            string name = node.Text;
                            string fullName = node.Tag.ToString();
                            string newName = e.Label;
                            // Replaces the last occurrence of the old name in the full path.
                            // Trace: Tag "C:\Scripts\Old", Text "Old", label "New" gives index 11,
                            // base "C:\Scripts\", and the new path "C:\Scripts\New". When the name
                            // is not found in the path, everything after the last backslash is
                            // replaced.
                            int iRename = fullName.LastIndexOf(name);
                            if (iRename < 0)
                            {
                                iRename = fullName.LastIndexOf("\\") + 1;
                            }
                            string path = fullName.Remove(iRename, fullName.Length - iRename);
                            string newFullName = path.Insert(iRename, newName);
                            try
                            {
                                // 判断修改过后的名字是否已经存在.
                                if (Directory.Exists(newFullName))
                                {
                                    MessageBox.Show(String.Format(
                                        CppWraper.RcmgrGetstring("GUI_ERR_FOLDER_EXIST"), newFullName));
                                    // The edit is cancelled when the target already exists, so the
                                    // node keeps its old label and path.
                                    e.CancelEdit = true;
                                    tvScript.LabelEdit = false;
                                    return;
                                }

                                //实现文件夹重命名.
                                Directory.Move(fullName, newFullName);

                                //修改文件夹节点完全路径属性.
                                node.Tag = newFullName;

                                //修改子节点的路径.
                                UpdatePath(node, fullName, newFullName);

                                // The edit is ended and the new text is set by hand, so the node
                                // can be taken out and inserted again at its sorted place.
                                e.Node.EndEdit(false);
                                TreeNode parent = node.Parent;
                                if (parent != null)
                                {
                                    node.Text = e.Label;
                                    parent.Nodes.Remove(node);
                                    // 重排树.
                                    AddSortedNode(parent, node, true);
                                }
                            }
                            catch (System.Exception exc)
                            {
                                CppWraper.LogException(exc);
                            }
                        }
                        else
                        {
                            // 计算新的文件路径.
                            string name = node.Text;
                            string fullName = node.Tag.ToString();
                            // Script labels have no extension, so ".xml" is added back. Trace: Tag
                            // "C:\Scripts\Job.xml", Text "Job", label "Run" gives base
                            // "C:\Scripts\" and the new path "C:\Scripts\Run.xml".
                            string newName = e.Label + ".xml";
                            int iRename = fullName.LastIndexOf(name);
                            string path = fullName.Remove(iRename, fullName.Length - iRename);
                            string newFullName = path.Insert(iRename, newName);
                            try
                            {
                                // 判断修改过后的名字是否已经存在.
                                if (File.Exists(newFullName))
                                {
                                    MessageBox.Show(String.Format(
                                        CppWraper.RcmgrGetstring("GUI_ERR_FILE_EXIST"), newFullName));
                                    e.CancelEdit = true;
                                    tvScript.LabelEdit = false;
                                    return;
                                }

                                //实现文件重命名.
                                File.Move(fullName, newFullName);

                                //修改节点完全路径属性.
                                node.Tag = newFullName;

                                // When the renamed script is the open one, its operation name and
                                // its FileName are updated, so later saves go to the renamed file
                                // and not to the old path.
                                if (textOperationName.Text == name)
                                {
                                    // 如果被修改的脚本是当前正在编辑的脚本.
                                    textOperationName.Text = e.Label;
                                    commandFileMgr.SetParameter("OperationName", e.Label);
                                    commandFileMgr.FileName = newFullName;
                                }

                                e.Node.EndEdit(false);
                                TreeNode parent = node.Parent;
                                if (parent != null)
                                {
                                    // 先修改名字,再进行重排树.
                                    node.Text = e.Label;
                                    parent.Nodes.Remove(node);
                                    AddSortedNode(parent, node, false);
                                }
                            }
                            catch (System.Exception exc)
                            {
                                CppWraper.LogException(exc);
                            }
                        }
                    }
                    else
                    {
                        // An empty label is refused and editing starts again at once.
                        e.CancelEdit = true;
                        MessageBox.Show(CppWraper.RcmgrGetstring("GUI_ERR_INVALID_TREE_NODE_LABEL"), OEMConstants.VERS_PRODUCTNAME_SHORT_STR);
                        e.Node.BeginEdit();
                    }
                    tvScript.LabelEdit = false;
                }
            }
            catch (System.Exception exc)
            {
                CppWraper.LogException(exc);
            }
        }

        // 更新节点Tag属性中的文件路径.
        private void UpdatePath(TreeNode parent, string oldDirPath, string newDirPath)
        {
            // Walks the subtree. Each child's Tag has its old prefix replaced, and folders recurse
            // with their own old and new paths. For example, "C:\S\Old\a.xml" becomes
            // "C:\S\New\a.xml". Replace changes every occurrence of the old prefix text in the
            // Tag.
            string oldPath, newPath;
            foreach (TreeNode node in parent.Nodes)
            {
                // 替换Tag中的老的路径.
                oldPath = node.Tag.ToString();
                newPath = oldPath.Replace(oldDirPath, newDirPath);
                node.Tag = newPath;
                if (node.ImageIndex == folderImageIndex)
                {
                    UpdatePath(node, oldPath, newPath);
                }
            }
        }

        // 添加到脚本树.
        private void AddToScriptTree(string xmlFileName)
        {
            // An empty name from Save or SaveAs means nothing was written, so nothing is added.
            if (xmlFileName.Length == 0)
            {
                return;
            }

            // 获取根节点，然后判断和根节点的父子级关系.
            TreeNode root = tvScript.Nodes[0];

            // 如果脚本文件包含在根节点.
            if (IsContained(xmlFileName, solteroConfig.scriptRootPath))
            {
                InsertScriptNode(root, solteroConfig.scriptRootPath, xmlFileName);
            }
        }

        /// <summary>
        /// Walks down the existing nodes whose path contains the file. A node whose path equals the
        /// file means it is already shown, so nothing is added and repeated saves don't duplicate
        /// it. Missing folder levels are created on the way down.
        /// </summary>
        private void InsertScriptNode(TreeNode parent, string path, string xmlFileName)
        {
            string nodePath;
            // 检查子节点是否包含脚本文件.
            foreach (TreeNode node in parent.Nodes)
            {
                nodePath = (string)node.Tag;
                if (IsContained(xmlFileName, nodePath))
                {
                    // 如果脚本文件包含在子节点,且脚本文件的完整路径长度大于子节点的路径长度.
                    // 则在子节点中继续检查.
                    if (xmlFileName.Length > nodePath.Length)
                    {
                        // Trace: root "C:\S", file "C:\S\A\b.xml", and node "C:\S\A" exists. The
                        // call goes into A, no child there matches, the remainder "b.xml" has no
                        // backslash, and a script node "b" is added.
                        InsertScriptNode(node, nodePath, xmlFileName);
                    }

                    return;
                }
            }

            // 如果子节点不包含脚本文件,则继续在父节点中检查脚本文件是否有目录路径.
            // 去掉父节点的路径,得到目录路径.
            string subPath = xmlFileName.Substring(path.Length + 1, xmlFileName.Length - path.Length - 1);
            // 如果目录路径包含"\",而且路径有多层.
            int i = subPath.IndexOf("\\");
            if (i > -1)
            {
                // 得到目录名.
                string subName = subPath.Substring(0, i);

                // 对目录名创建树节点.
                TreeNode subParent = new TreeNode(subName, folderImageIndex, folderImageIndex);
                // The missing folder level gets a folder node and is then searched recursively. It
                // is added at the end of its siblings, not through AddSortedNode.
                subParent.ContextMenuStrip = cmsFolder;
                string subNodePath = path + "\\" + subName;
                subParent.Tag = subNodePath;
                parent.Nodes.Add(subParent);

                // 并在目录节点下检查脚本文件.
                InsertScriptNode(subParent, subNodePath, xmlFileName);
                return;
            }

            // 目录路径中没有"\"则检查文件名.
            string extention = GetExtention(xmlFileName);
            // Only xml files get a script node.
            if (String.Compare(extention, "xml", true) != 0)
            {
                return;
            }

            // 添加文件节点.
            string fileName = GetNameFromPath(xmlFileName);
            TreeNode child = new TreeNode(fileName, fileImageIndex, fileImageIndex);
            child.ContextMenuStrip = cmsScript;
            child.Tag = xmlFileName;
            AddSortedNode(parent, child, false);
        }

        private bool IsContained(string xmlFileName, string nodePath)
        {
            // True when nodePath is a prefix of the file path, ignoring case, and is followed by
            // the end of the string or a backslash. So "C:\S\AB\x.xml" is not inside "C:\S\A". If
            // the file path is shorter than nodePath, IndexOf can't return 0, so the index read is
            // never reached.
            int ipos = xmlFileName.IndexOf(nodePath, StringComparison.OrdinalIgnoreCase);
            if (ipos == 0 && xmlFileName.Length == nodePath.Length
                || ipos == 0 && xmlFileName[nodePath.Length] == '\\')
            {
                return true;
            }

            return false;
        }

        // 按字母顺序添加de树节点.
        private void AddSortedNode(TreeNode parent, TreeNode child, bool bFolder)
        {
            // Expects the children to be ordered with folders first and then files, each group
            // sorted by name without regard to case. The insert position keeps that order.
            if (parent == null || child == null)
            {
                return;
            }

            int i = 0;

            // A folder goes before the first file or before the first folder whose name is not
            // lower. For children [docs, work, a.xml], a new folder "logs" goes in at index 1.
            if (bFolder) 
            {
                // 当添加文件夹时,找到合适的插入位置.
                foreach (TreeNode child1 in parent.Nodes)
                {
                    if (child1.ImageIndex != folderImageIndex || String.Compare(child1.Text, child.Text, true) >= 0)
                    {
                        break;
                    }
                    ++i;
                }
            }
            else
            {
                // A file skips every folder and goes before the first file whose name is not
                // lower. For [docs, a.xml, c.xml], a new file "b" goes in at index 2.
                foreach (TreeNode child1 in parent.Nodes)
                {
                    if (child1.ImageIndex == fileImageIndex && String.Compare(child1.Text, child.Text, true) >= 0)
                    {
                        break;
                    }
                    ++i;
                }
            }

            parent.Nodes.Insert(i, child);

            // 新添加的节点设置为选中, 必须先给TreeView设置焦点,
            // 否则新添树节点不会被选中.
            this.tvScript.Focus();
            this.tvScript.SelectedNode = child;
        }

        /// <summary>
        /// 检查指定的树节点下是否目录名或文件名已经存在.
        /// </summary>
        /// <param name="name">被检查名称</param>
        /// <param name="bFolder">true——目录，false——文件</param>
        /// <returns>true——存在，false——不存在</returns>
        private bool IsExist(string name, bool bFolder)
        {
            // Checks only the direct children of the right-clicked node, only those of the same
            // kind, and without regard to case. A folder and a script may therefore share a name.
            int imageIndex = fileImageIndex;
            if (bFolder)
            {
                imageIndex = folderImageIndex;
            }

            bool isExist = false;
            foreach (TreeNode node in rightClickedScriptTreeNode.Nodes)
            {
                if (node.ImageIndex == imageIndex 
                    && String.Compare(node.Text, name, true) == 0)
                {
                    isExist = true;
                    break;
                }
            }
            
            return isExist;
        }
        #endregion

        /// <summary>
        /// Fills every command control from commandFileMgr. Each control's change handler writes
        /// back only while bCommandPageInit is true, so it is cleared here and set again at the
        /// end.
        /// </summary>
        private void InitCommandParameters()
        {
            // 暂时取消持久化,以免循环调用.
            bCommandPageInit = false;
            
            textOperationName.Text = commandFileMgr.GetParameter("OperationName", commandFileMgr.DefaultOperationName);

            // The operation name can be edited only for a script that has no file yet. Once it is
            // saved, the name is tied to the file name and changed only by renaming it in the
            // tree.
            if (commandFileMgr.FileName.Length == 0)
            {
                textOperationName.ReadOnly = false;
            }
            else
            {
                textOperationName.ReadOnly = true;
            }

            // OperationType.
            cbOperationType.Text = commandFileMgr.GetParameter("OperationType", "BEAM");

            // The level name is turned into a numeric severity, so that it can be compared with
            // the Info level below.
            uint logLevel = Helpers.GetServerityID(commandFileMgr.GetParameter("LogLevel", "DEBUG"));

            string display_debug = "";
            int i = 0;

            // Remove "debug" and "debug_loud" if generate debug log is configured to be "No".
            {
                // Unless the hidden setting is "yes", both debug levels are removed from the list
                // for the rest of the session. A stored level below Info is raised to Info
                // and written back.
                display_debug = configFileMgr.GetHiddenSettings(GalvevoConstants.strGenerateDebugLog, "NO");
                if (String.Compare(display_debug, "yes", true) != 0)
                {
                    i = this.cbCommandLogLevel.FindString("Debug");
                    if (i > -1)
                    {
                        this.cbCommandLogLevel.Items.RemoveAt(i);
                    }

                    i = this.cbCommandLogLevel.FindString("Debug_loud");
                    if (i > -1)
                    {
                        this.cbCommandLogLevel.Items.RemoveAt(i);
                    }

                    if (logLevel < (uint)elog_serverity_t.ELOG_INFO)
                    {
                        logLevel = (uint)elog_serverity_t.ELOG_INFO;
                        commandFileMgr.SetParameter("LogLevel", Helpers.GetServerityString(logLevel));
                    }
                }
            }

            // LogLevel.
            cbCommandLogLevel.Text = Helpers.GetServerityString(logLevel);

            // Check size
            display_debug = commandFileMgr.GetParameter("CheckSize", "NO");
            // Any stored value other than "NO", in any case, checks the box. The same rule applies
            // to IncludeADS and CopyACL below.
            if (String.Compare("NO", display_debug, true) == 0)
            {
                ckbCheckSize.Checked = false;
            }
            else
            {
                ckbCheckSize.Checked = true;
            }

            // Include ADS
            display_debug = commandFileMgr.GetParameter("IncludeADS", "NO");
            if (String.Compare("NO", display_debug, true) == 0)
            {
                ckbIncludeADS.Checked = false;
            }
            else
            {
                ckbIncludeADS.Checked = true;
            }

            // Restore ACL.
            display_debug = commandFileMgr.GetParameter("CopyACL", "NO");
            if (String.Compare("NO", display_debug, true) == 0)
            {
                ckbRestoreACL.Checked = false;
            }
            else
            {
                ckbRestoreACL.Checked = true;
            }

            // Initialize source target path list.
            dgvSourceTargetPaires.Rows.Clear();
            XmlNodeList stpNodeList = commandFileMgr.GetSourceTargetPairList();
            if (stpNodeList != null)
            {
                foreach (XmlNode node in stpNodeList)
                {
                    string[] paths = { 
                        commandFileMgr.GetValue((XmlElement)node, "Source"), 
                        "...", 
                        commandFileMgr.GetValue((XmlElement)node, "Target"),
                        "...",
                        ""
                    };

                    i = this.dgvSourceTargetPaires.Rows.Add(paths);
                }
            }

            // Filling the controls, and raising a low log level, must not count as user edits, so
            // a freshly loaded script starts out unchanged.
            commandFileMgr.Changed = false;

            bCommandPageInit = true;

            // 使能脚本参数编辑区.
            EnableScript(true);
        }

        private void textOperationName_TextChanged(object sender, EventArgs e)
        {
            // The same guard is used in every change handler: values reach commandFileMgr only
            // after InitCommandParameters has finished filling the controls.
            if (bCommandPageInit)
            {
                commandFileMgr.SetParameter("OperationName", textOperationName.Text);
            }
        }

        private void cbOperationType_TextChanged(object sender, EventArgs e)
        {
            if (bCommandPageInit)
            {
                commandFileMgr.SetParameter("OperationType", cbOperationType.Text);
            }
        }

        private void cbOperationType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The size-check option is visible only when the selected type is BEAM, in any case.
            if (String.Compare((string)cbOperationType.SelectedItem, "BEAM", true) == 0)
            {
                ckbCheckSize.Visible = true;
            }
            else
            {
                ckbCheckSize.Visible = false;
            }
        }

        private void cbCommandLogLevel_TextChanged(object sender, EventArgs e)
        {
            if (bCommandPageInit)
            {
                commandFileMgr.SetParameter("LogLevel", cbCommandLogLevel.Text);
            }
        }

        private void ckbCheckSize_CheckedChanged(object sender, EventArgs e)
        {
            if (bCommandPageInit)
            {
                // A checkbox is stored as "YES" or "NO", which InitCommandParameters reads back.
                if (this.ckbCheckSize.Checked)
                {
                    commandFileMgr.SetParameter("CheckSize", "YES");
                }
                else
                {
                    commandFileMgr.SetParameter("CheckSize", "NO");
                }
            }
        }

        private void ckbIncludeADS_CheckedChanged(object sender, EventArgs e)
        {
            if (bCommandPageInit)
            {
                if (this.ckbIncludeADS.Checked)
                {
                    commandFileMgr.SetParameter("IncludeADS", "YES");
                }
                else
                {
                    commandFileMgr.SetParameter("IncludeADS", "NO");
                }
            }
        }

        private void ckbRestoreACL_CheckedChanged(object sender, EventArgs e)
        {
            if (bCommandPageInit)
            {
                if (this.ckbRestoreACL.Checked)
                {
                    commandFileMgr.SetParameter("CopyACL", "YES");
                }
                else
                {
                    commandFileMgr.SetParameter("CopyACL", "NO");
                }
            }
        }

        private void btnTransactionLogPath_Click(object sender, EventArgs e)
        {
            textTransactionLogPath.Text = GetPath();
        }

        private void btnReplayLogPath_Click(object sender, EventArgs e)
        {
            textReplayLogPath.Text = GetPath();
        }

        private void textTransactionLogPath_TextChanged(object sender, EventArgs e)
        {
            if (bCommandPageInit)
            {
                // Values are stored only while bCommandPageInit is true.
                commandFileMgr.SetParameter("TransactionLogPath", textTransactionLogPath.Text);
            }
        }

        private void textReplayLogPath_TextChanged(object sender, EventArgs e)
        {
            if (bCommandPageInit)
            {
                // This value is stored under the parameter name "ReplayTransactionLog".
                commandFileMgr.SetParameter("ReplayTransactionLog", textReplayLogPath.Text);
            }
        }

        private void dgvSourceTargetPaires_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // 忽略(-1,-1).
            if (e.RowIndex < 0 || e.RowIndex >= dgvSourceTargetPaires.Rows.Count)
            {
                return;
            }

            // Columns 1 and 3 are the browse cells. col is the path cell to their left, which is 0
            // for the source and 2 for the target.
            if (e.ColumnIndex == 1 || e.ColumnIndex == 3)
            {
                FileFolderDialog ffdlg = new FileFolderDialog();

                // 设置默认路径.
                int col = e.ColumnIndex - 1;
                // The dialog opens at the folder of the current path, or at the last folder chosen
                // when the cell is empty.
                string srcPath = (string)dgvSourceTargetPaires.Rows[e.RowIndex].Cells[col].Value;
                srcPath = Helpers.GetFolder(srcPath);
                if (srcPath.Length > 0)
                {
                    ffdlg.SelectedPath = srcPath;
                }
                else
                {
                    ffdlg.SelectedPath = lastSelectedPath;
                }

                if (e.ColumnIndex == 1)
                {
                    // 搜索目录.
                    ffdlg.Description = CppWraper.RcmgrGetstring("GUI", "STR_GUI_SOURCE_FOLDER_DLG_DES");
                }
                else
                {
                    // 搜索文件夹.
                    ffdlg.Description = CppWraper.RcmgrGetstring("GUI", "STR_GUI_TARGET_FOLDER_DLG_DES");
                    // The target can only be a folder. The source dialog keeps its default view.
                    ffdlg.ShowBothFilesAndFolders = false;
                }

                DialogResult rst = ffdlg.ShowDialog();
                if (rst == DialogResult.OK)
                {
                    srcPath = ffdlg.SelectedPath;
                    if (srcPath.Length > 0)
                    {
                        // 记忆路径.
                        lastSelectedPath = Helpers.GetFolder(srcPath);

                        // A folder chosen as a target gets the source file name added. Trace:
                        // source "C:\Data\report.txt" and chosen "D:\Backup" give
                        // "D:\Backup\report.txt"; chosen "D:\" gives "D:\report.txt".
                        if (e.ColumnIndex == 3)
                        {
                            // 如果目的是文件夹,则额外填充源文件名.
                            string fileName = (string)dgvSourceTargetPaires.Rows[e.RowIndex].Cells[0].Value;
                            int i = fileName.LastIndexOf("\\");
                            if (i > -1)
                            {
                                fileName = fileName.Substring(i + 1, fileName.Length - i - 1);
                            }
                            if (fileName.Length > 0)
                            {
                                i = fileName.LastIndexOf(".");
                                // 如果文件名为8.3短文件格式,则转换为长文件格式.
                                if (i == 8 || (fileName.Length == 8 && i == -1))
                                {
                                    fileName = CppWraper.GetLongPathName((string)dgvSourceTargetPaires.Rows[e.RowIndex].Cells[0].Value);
                                }
                                i = srcPath.LastIndexOf("\\");
                                if (i == srcPath.Length - 1)
                                {
                                    srcPath += fileName;
                                }
                                else
                                {
                                    srcPath = srcPath + "\\" + fileName;
                                }
                            }
                        }

                        // Writing the path cell raises CellValueChanged, which stores the pair in
                        // commandFileMgr.
                        dgvSourceTargetPaires.Rows[e.RowIndex].Cells[col].Value = srcPath;
                    }
                }
            }
        }

        private void dgvSourceTargetPaires_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (bCommandPageInit)
            {
                // Only the two path columns are stored. The grid row index is used as the pair's
                // position in the script, so the grid rows and the stored pairs must stay in the
                // same order.
                if (e.ColumnIndex == 0 || e.ColumnIndex == 2)
                {
                    commandFileMgr.SetSourceTargetPair(
                        (string)dgvSourceTargetPaires.Rows[e.RowIndex].Cells[0].Value,
                        (string)dgvSourceTargetPaires.Rows[e.RowIndex].Cells[2].Value,
                        e.RowIndex);
                }
            }
        }

        // 添加路径列对.
        private void btnAdd_Click(object sender, EventArgs e)
        {
            // The new row has empty paths. It reaches commandFileMgr only when one of its path
            // cells changes.
            String[] paths = { "", "...", "", "..." };
            dgvSourceTargetPaires.Rows.Add(paths);
        }

        // 删除路径列对.
        private void btnDelete_Click(object sender, EventArgs e)
        {
            DataGridViewSelectedRowCollection rowColl = dgvSourceTargetPaires.SelectedRows;
            // Works through the selection from its last entry. Each pair is removed from
            // commandFileMgr by row index before its row leaves the grid, so both use the same
            // index.
            for (int i = rowColl.Count - 1; i > -1; i--)
            {
                commandFileMgr.DeleteSourceTargetPair(rowColl[i].Index);
                dgvSourceTargetPaires.Rows.RemoveAt(rowColl[i].Index);
            }
        }

        private void Open()
        {
            // Unsaved edits are handled before the file dialog opens. Cancelling either step keeps
            // the current script.
            if (SaveChange())
            {
                if (openFileDlg.ShowDialog() == DialogResult.OK)
                {
                    // 载入新配置文件.
                    commandFileMgr = new CommandFileMgr(openFileDlg.FileName);

                    // 重新初始化命令参数.
                    InitCommandParameters();
                }
            }
        }

        private void New()
        {
            // Replaces the open script with a blank one that has no file name, which leaves its
            // operation name editable.
            if (SaveChange())
            {
                // 重新初始化CommandFileMgr变量.
                commandFileMgr = new CommandFileMgr("");

                // 初始化命令界面.
                InitCommandParameters();
            }
        }

        private void Save()
        {
            // Save returns the file it wrote, which is added to the tree if it lies under the
            // script root. The name is reread and locked because the script now has a file.
            string fileName = commandFileMgr.Save();
            AddToScriptTree(fileName);
            textOperationName.Text = commandFileMgr.GetParameter("OperationName", commandFileMgr.DefaultOperationName);
            textOperationName.ReadOnly = true;
            commandFileMgr.Changed = false;
        }

        private void SaveAs()
        {
            // Like Save, but the returned file may be a new path, which AddToScriptTree places in
            // the tree.
            string fileName = commandFileMgr.SaveAs();
            AddToScriptTree(fileName);
            textOperationName.Text = commandFileMgr.GetParameter("OperationName", commandFileMgr.DefaultOperationName);
            commandFileMgr.Changed = false;
        }
    }
}
