/*
 * Walks this object's hierarchy side by side with the root of a loaded model context, pairing
 * children by index and recursing. Where two paired nodes have different child counts, an error
 * naming the local node is logged and only that branch stops; siblings are still visited. If local
 * child 1 has 2 children and its counterpart has 4, child 1's subtree is skipped.
 */
using UnityEngine;

namespace PeldaRel
{
    /// <summary>
    /// 同步订阅了loader的展示
    /// </summary>
    public class ContextSyncBehaviour : MonoBehaviour
    {

        public TriLibCore.AssetLoaderContext context;
        public PeldaRel.AssetLoaders.trilibLoadingTsk Source;

        /// <summary>
        /// 将获取数据后的所有对象同步到已经添加的场景中.
        /// </summary>
        public void sync()
        {
            compare(this.transform, context.RootGameObject.transform);
        }

        /// <summary>
        /// 比较两个节点的子节点数量是否相同, 如果不相同则记录错误.
        /// </summary>
        /// <param name="cur">向谁同步.</param>
        /// <param name="des">来自谁的数据.</param>
        /// <param name="compareName">名称要相同吗?.</param>
        private void compare(Transform cur, Transform des, bool compareName=false)
        {
            int leftCount = cur.childCount;
            int rightCount = des.childCount;

            if (leftCount != rightCount)
            {
                EvravelDebug.LogError("Couldnot compare continue:" + cur.name);
                return;
            }
                
            if(leftCount > 0)
            {
                travel(cur, des, leftCount);
            }
        }

        private void travel(Transform cur, Transform des, int count)
        {
            for (int i = 0; i < count; i++)
            {
                Transform lchild = cur.GetChild(i);
                Transform rchild = des.GetChild(i);
                this.compare(lchild, rchild, compareName:true);
            }
        }
    }
}
