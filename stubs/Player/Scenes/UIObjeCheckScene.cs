// Stands in for the "UIObjeCheckSample" scene (build index 14): the UIObjeCheck scripts' sample, a screen-space canvas
// whose nodes show their body only inside the viewport; each node is dragged (Testaaa), a drop zone logs the drop, a coin turns.
using CalnoVex;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Player.Scenes.SceneKit;

namespace Player.Scenes
{
    public static class UIObjeCheckScene
    {
        public static readonly SceneSpec Spec = new SceneSpec { Name = "UIObjeCheckSample", BuildIndex = 14, Build = Build };

        static void Build()
        {
            var canvas = Obj<Canvas>("UIObjeCheckSample");
            var viewport = (RectTransform)Obj<UIObjeCheck>("Viewport", canvas.gameObject).transform;
            viewport.sizeDelta = new Vector2(400, 400);
            Set(viewport.GetComponent<UIObjeCheck>(), "viewport", viewport);
            Node("Node1", canvas, new Vector3(0, 0));
            Node("Node2", canvas, new Vector3(600, 0));
            Obj<DropTest>("Outside", canvas.gameObject).transform.localPosition = new Vector3(600, 300);
            Obj<DropTest>("Inside", canvas.gameObject).transform.localPosition = new Vector3(100, 100);
            Obj<Rotator>("Coin", canvas.gameObject);
        }

        static void Node(string name, Canvas canvas, Vector3 at)
        {
            var node = Obj<UIObjeCheckNode>(name, canvas.gameObject);
            node.transform.localPosition = at;
            node.viewErea = (RectTransform)node.transform;
            node.target = Obj<Image>("Body", node.gameObject).gameObject;
            var drag = node.gameObject.AddComponent<Testaaa>();
            Set(drag, "rectTransform", node.transform);
            Set(drag, "parentRect", canvas.transform);
        }
    }
}
