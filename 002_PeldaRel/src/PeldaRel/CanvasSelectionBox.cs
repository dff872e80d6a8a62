/*
 * Turns pointer drags on a selection box into move, rotate and resize edits of the active canvas.
 * Init attaches an Edge component to each named handle child and gives it an anchor and an
 * operation. Edges forward hover and drag events to the static lastInstance, the box that most
 * recently ran Start. OnBeginDrag picks the operation from the handle under the pointer, moving
 * the whole box if there is none, and calls BeginEdit. OnDrag sends each step to the canvas editor
 * and refreshes the box, and OnEndDrag calls EndEdit and clears the handle state.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static PeldaRelEditor;
namespace PeldaRel
{
    internal class CanvasSelectionBox : RectMonoBehaviour, IBeginDragHandler, IEventSystemHandler, IEndDragHandler, IDragHandler
    {
        
        public enum EdgeType {
            Unknow = -1,
            TopLeft = 0x0, Top = 0x1, TopRight = 0x2,
            Left = 0x3, Center = 0x4, Right = 0x5,
            LowLeft = 0x6, Low = 0x7, LowRight = 0x8,

            // -1,
            //  0,  1,  2
            //  3,  4,  5
            //  6,  7,  8

        }
        public enum OperationType {
            Unknow = 0x0, Move = 0x1, Rotate = 0x2,
            Resize = 0x3
        }

        /// <summary>
        /// A handle component: Anchor tells resize which side or corner moves, and Operation tells
        /// which kind of edit a drag on it starts.
        /// </summary>
        class Edge : RectMonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler, IBeginDragHandler, IEndDragHandler, IDragHandler {
            public OperationType Operation;
            public bool useCustomGraphic = false;
            public EdgeType Anchor = EdgeType.Center;
            public UnityEngine.Color NormalColor = UnityEngine.Color.white;
            public UnityEngine.Color HighColor = UnityEngine.Color.blue;
            private UnityEngine.UI.MaskableGraphic graphic;
            public void OnPointerEnter(PointerEventData eventData) {
                // Turning off the drag threshold makes a drag begin on the first movement, not
                // after the EventSystem's threshold distance.
                eventData.useDragThreshold = false;
                if (lastInstance != null) {
                    lastInstance.lastEnter = this;
                }
                UpdateGraphicColor(HighColor);
                EvravelDebug.Tips($"{name} Enter","#F3E");
            }


            public void OnPointerExit(PointerEventData eventData) {
                EvravelDebug.Tips($"{name} Exit", "#3FE");
                // Clears the hovered handle only if it is still this one, so leaving an old handle
                // after entering a new one does not wipe the new one.
                if (lastInstance != null && lastInstance.lastEnter == this) {
                    lastInstance.lastEnter = null;
                }
                UpdateGraphicColor(NormalColor);
            }

            private void UpdateGraphicColor(Color c) {
                // Only handles with useCustomGraphic change color; Init enables it on the corners
                // and the rotation handle, so the side handles never change color.
                if (!useCustomGraphic) {
                    return;
                }
                if (graphic == null) {
                    graphic = gameObject.GetComponent<MaskableGraphic>();
                }
                if (graphic) {
                    graphic.color = c;
                    return;
                }
                EvravelDebug.TipsWarning(" NONE GRAPHIC COLOR:" + name);
            }

            public void Reload() {
                UpdateGraphicColor(NormalColor);
            }

            /// <summary>
            /// The MaskableGraphic lookup is cached, and white is returned when the handle has
            /// none.
            /// </summary>
            public Color GetGraphicColor() {
                if (graphic == null) {
                    graphic = gameObject.GetComponent<MaskableGraphic>();
                }
                if (graphic) {
                    return graphic.color;
                }
                return Color.white;
            }


            public void OnBeginDrag(PointerEventData eventData) {
                eventData.useDragThreshold = false;
                // Events go to the static lastInstance, not to the box that owns this handle; when
                // none is set, the event is dropped.
                CanvasSelectionBox.lastInstance?.beginDrag(this, eventData);
            }

            public void OnEndDrag(PointerEventData eventData) {
                CanvasSelectionBox.lastInstance?.endDrag(this, eventData);
            }

            public void OnDrag(PointerEventData eventData) {
                CanvasSelectionBox.lastInstance?.onDrag(this, eventData);
            }

        }

        /// <summary>
        /// Set in Start; with several boxes, the one started last receives all handle events.
        /// </summary>
        static CanvasSelectionBox lastInstance;

        Edge lastExit;
        Edge last;
        /// <summary>
        /// The getter prefers the handle currently entered and falls back to lastExit. While
        /// UserInputUtility.Get(0) is true, the setter keeps the previous handle in lastExit, so a
        /// pointer that slides off a thin handle before the drag starts still resolves to it.
        /// </summary>
        Edge lastEnter {
            get {
                if (last != null) {
                    return last;
                }
                return lastExit;
            }
            set {
                if (UserInputUtility.Get(0)) {
                    lastExit = last;
                }
                else {
                    lastExit = null;
                }
                last = value;
            }
        }

        Edge Top, Low, Left, Right;
        Edge TopLeft, TopRight, LowLeft, LowRight;
        Edge Rotate;

        protected override void Start() {
            lastInstance = this;
        }

        /// <summary>
        /// Must run before any handle events arrive; each named child has to exist, since the Find
        /// results are dereferenced directly.
        /// </summary>
        public void Init() {
            Top = transform.Find("Top").gameObject.AddComponent<Edge>();
            Low = transform.Find("Low").gameObject.AddComponent<Edge>();
            Left = transform.Find("Left").gameObject.AddComponent<Edge>();
            Right = transform.Find("Right").gameObject.AddComponent<Edge>();

            TopLeft = transform.Find("Top Left Corner").gameObject.AddComponent<Edge>();
            TopRight = transform.Find("Top Right Corner").gameObject.AddComponent<Edge>();
            LowLeft = transform.Find("Left Lower Corner").gameObject.AddComponent<Edge>();
            LowRight = transform.Find("Right Lower Corner").gameObject.AddComponent<Edge>();
            Rotate = transform.Find("Rotation").gameObject.AddComponent<Edge>();

            TopLeft.useCustomGraphic = true;
            TopRight.useCustomGraphic = true;
            LowLeft.useCustomGraphic = true;
            LowRight.useCustomGraphic = true;

            // The highlight color is read from the lower right corner's graphic before the Reload
            // calls below repaint the corners white; reversing the order would make highlight and
            // normal colors both white.
            Rotate.HighColor = TopLeft.HighColor =
            TopRight.HighColor = LowLeft.HighColor =
            LowRight.HighColor = LowRight.GetGraphicColor();

            TopLeft.NormalColor = TopRight.NormalColor = LowLeft.NormalColor = LowRight.NormalColor = UnityEngine.Color.white;

            Rotate.useCustomGraphic = true;

            TopLeft.Reload();
            TopRight.Reload();
            LowLeft.Reload();
            LowRight.Reload();
            Rotate.Reload();

            // Side handles resize along one edge and corners along two; the rotation handle uses
            // the center anchor.
            Top.Anchor = EdgeType.Top;
            Low.Anchor = EdgeType.Low;
            Left.Anchor = EdgeType.Left;
            Right.Anchor = EdgeType.Right;
            Top.Operation = OperationType.Resize;
            Left.Operation = OperationType.Resize;
            Right.Operation = OperationType.Resize;
            Low.Operation = OperationType.Resize;

            TopLeft.Anchor = EdgeType.TopLeft;
            TopRight.Anchor = EdgeType.TopRight;
            LowLeft.Anchor = EdgeType.LowLeft;
            LowRight.Anchor = EdgeType.LowRight;

            TopLeft.Operation = OperationType.Resize;
            TopRight.Operation = OperationType.Resize;
            LowLeft.Operation = OperationType.Resize;
            LowRight.Operation = OperationType.Resize;

            Rotate.Anchor = EdgeType.Center;
            Rotate.Operation = OperationType.Rotate;
        }

        private void onDrag(Edge edge, PointerEventData eventData) {

            OnDrag(eventData);
        }

        private void endDrag(Edge edge, PointerEventData eventData) {
            OnEndDrag(eventData);
        }

        private void beginDrag(Edge edge, PointerEventData eventData) {
            // Records the handle the drag started on, even if the pointer-enter bookkeeping missed
            // it.
            lastEnter = edge;
            OnBeginDrag(eventData);
        }

        OperationType operateType;
        EdgeType operateAnchor;

        public void OnBeginDrag(PointerEventData eventData) {
            eventData.useDragThreshold = false;

            // The handle is fixed for the whole drag, so hover changes during the drag do not
            // switch the operation.
            locked = lastEnter;
            operateType = OperationType.Move;
            operateAnchor = EdgeType.Center;
            if (locked != null) {
                operateType = locked.Operation;
                operateAnchor = locked.Anchor;
            }
            EvravelDebug.TipsError($"开始操作:{operateType}, {operateAnchor} Yes?:{locked != null}");
            Editor.CanvasEditor.BeginEdit();
        }

        public void OnEndDrag(PointerEventData eventData) {
            // EndEdit pairs with the BeginEdit from OnBeginDrag, and lastExit is cleared so a
            // stale handle does not carry into the next drag.
            Editor.CanvasEditor.EndEdit();
            locked = null;
            lastExit = null;
        }

        Edge locked;

        public void OnDrag(PointerEventData data) {
            
            // Offsets are in screen units: pointOffset runs from the press point to the current
            // point, and the two box offsets are the press and current points relative to the box
            // position. Example: box at (500,300), press at (600,300) and pointer now at (500,400)
            // give (100,0) and (0,100) for rotation, and (-100,100) for a move.
            Vector2 pointOffset = data.position - data.pressPosition;
            Vector2 boxLocation = ScreenLocation();
            Vector2 boxPressPointOffset = data.pressPosition - boxLocation;
            Vector2 boxPointOffset = data.position - boxLocation;

            switch (operateType) {
                default:
                    EvravelDebug.TipsError($"Operate:{operateType}");
                    break;
                case OperationType.Move:
                    Editor.CanvasEditor.MakeMove(pointOffset);
                    break;
                case OperationType.Rotate:
                    Editor.CanvasEditor.MakeRotate(boxPressPointOffset, boxPointOffset);
                    break;
                case OperationType.Resize:
                    Editor.CanvasEditor.MakeResize(boxLocation, data, operateAnchor);
                    break;
            }
            // The box is redrawn after every step so it follows the edited canvas.
            Editor.CanvasModule.UpdateSelectedBox();
        }

        private Vector2 ScreenLocation() {
            // The transform's world position is used directly as the screen location, and z is
            // dropped.
            return transform.position;
        }
    }
}
