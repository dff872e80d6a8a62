/*
 * Places a GameObject into the scene as a static object. The object and its children are moved to
 * layer 0 and a NormalSceneObject3D is obtained for it. It is then parented under the static root,
 * moved to the screen deploy point, and the component's object is named with the title.
 */
using UnityEngine;
using PeldaRel.Common;
using static PeldaRelEditor;

namespace PeldaRel.ResourceLoader
{
    public class ModelDeployer
    {
        public NormalSceneObject3D Deploy(GameObject target, string title)
        {
            var result = PrepareGo(target);

            // 计算摄影机的投放点
            var location = Editor.SceneRoot.ComputeScreenDeploySceneLocation(10);
            // Set after parenting; position is world space, so the point holds whatever the
            // parent's transform is.
            target.transform.position = location.point;

            result.name = title;

            return result;
        }
        private NormalSceneObject3D PrepareGo(GameObject go)
        {
            // 设置所有相关组件
            var result = ApplyGameObjectComponents(go);

            // 找到原点物件，将GO指定为原點的子物件
            // 这样，后面考虑SCENE的变化问题，就不必要有那么多额外考虑因素了
            go.transform.SetParent(Editor.SceneRoot.StaticRoot);

            return result;
        }

        private NormalSceneObject3D ApplyGameObjectComponents(GameObject target)
        {
            ChangeObjectLayerToScene(target);
            return EvravelHelper.RawComponent<NormalSceneObject3D>(target);
        }

        private void ChangeObjectLayerToScene(GameObject target)
        {
            int layer = 0;
            target.layer = layer;
            // GetComponentsInChildren includes the target itself but skips inactive objects, so
            // inactive children keep their layer.
            var transforms = target.GetComponentsInChildren<Transform>();
            foreach (var tran in transforms)
            {
                tran.gameObject.layer = layer;
            }
        }


    }
}
