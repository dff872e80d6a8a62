namespace PeldaRel.UI
{
    using System.Collections.Generic;
    using QualaDex.Attributes;
    using QualaDex.Menu;

    /// <summary>
    /// Class HomeMenu.
    /// Implements the <see cref="QualaDex.Menu.IMenuProvider" />
    /// </summary>
    /// <seealso cref="QualaDex.Menu.IMenuProvider" />
    public class HomeMenu:IMenuProvider
    {
        /// <summary>
        /// The menu
        /// </summary>
        public MenuItem[] Menus;
        /// <summary>
        /// Initializes a new instance of the <see cref="HomeMenu"/> class.
        /// </summary>
        /// <param name="lst">The LST.</param>
        public HomeMenu(List<HomeMenuAttribute> lst)
        {
            // Builds a tree from each attribute's path, so entries sharing a prefix such as
            // "文件/打开" and "文件/新建" end up under one "文件" node.
            var rootNode = new MenuTreeNode();
            var currentNode = rootNode;

            foreach (HomeMenuAttribute menu in lst)
            {
                // Both '/' and '\\' split a path, so "a/b" and "a\\b" reach the same node.
                var paths = menu.path.Split('/', '\\');

                // Every path is walked from the root, never from the node left by the previous
                // entry.
                currentNode = rootNode;
                foreach (var path in paths)
                {
                    currentNode = currentNode[path];
                }

                currentNode.SetMenu(menu);
            }


            // Only the top-level nodes become MenuItems; deeper levels are reached through them.
            var children = rootNode.GetChildren();
            var count = children.Count;
            Menus = new MenuItem[count];
            for (int i = 0; i < count; i++)
            {
                Menus[i] = CreateMenuItem(children[i]);
            }
        }

        /// <summary>
        /// Creates the menu item.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>MenuItem.</returns>
        private MenuItem CreateMenuItem(MenuTreeNode node)
        {
            return new MenuItem(node);
        }

        /// <summary>
        /// Creates this instance.
        /// </summary>
        /// <returns>HomeMenu.</returns>
        internal static HomeMenu Create()
        {
            // Sorting before the tree is built fixes the order in which nodes are first created.
            var all = HomeMenuAttribute.ListAll();
            var list = new List<HomeMenuAttribute>(all);
            list.Sort(HomeMenuAttribute.Sort);
            var m = new HomeMenu(list);
            return m;
        }

        /// <summary>
        /// Gets the menu.
        /// </summary>
        /// <returns>MenuItem[].</returns>
        public MenuItem[] GetMenu()
        {
            return Menus;
        }
    }
}
