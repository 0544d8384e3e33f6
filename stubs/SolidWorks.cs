// Stand-in for the CAD host's interop: a drawing held in memory (sheets, views, display dimensions,
// tolerance frames, notes and layers), loaded from an XML file through XmlSerializer over the public
// fields below. Only the members that the add-in and the example call are here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace SolidWorks.Interop.swconst
{
    public enum swDimensionType_e { swDimensionTypeUnknown = 0, swOrdinateDimension = 1, swLinearDimension = 2, swHorOrdinateDimension = 7 }

    public enum swTolType_e { swTolNONE = 0, swTolBASIC = 1, swTolBILAT = 2 }
}

namespace SolidWorks.Interop.swpublished
{
    public interface ISwAddin
    {
        bool ConnectToSW(object ThisSW, int Cookie);
        bool DisconnectFromSW();
    }
}

namespace SolidWorks.Interop.sldworks
{
    public class SldWorks
    {
        public object ActiveDoc { get; private set; }
        public event Func<int> ActiveModelDocChangeNotify;

        public DrawingDoc OpenDrawing(string path)
        {
            DrawingDoc drawing;
            using (var reader = File.OpenText(path))
                drawing = (DrawingDoc)new XmlSerializer(typeof(DrawingDoc)).Deserialize(reader);
            drawing.Link();
            ActiveDoc = drawing;
            ActiveModelDocChangeNotify?.Invoke();
            return drawing;
        }
    }

    public class ModelDoc2
    {
        [XmlElement("Layer")] public List<Layer> Layers = new List<Layer>();
        public SelectionMgr SelectionManager { get; } = new SelectionMgr();

        public LayerMgr GetLayerManager() => new LayerMgr { Layers = Layers };

        /// <summary>
        /// Always false in this stub; the host's SelectByName selects the entity with that name.
        /// </summary>
        public virtual bool SelectByName(int mark, string name) => false;

        public Note InsertNote(string text)
        {
            View view = SelectionManager.Selected.OfType<View>().FirstOrDefault();
            if (view == null) return null;
            var note = new Note { Text = text, Annotation = new Annotation { Position = new double[3] } };
            view.Notes.Add(note);
            note.Link(this, view);
            return note;
        }

        /// <summary>
        /// Here only selected notes are removed; other selected objects just leave the selection
        /// and stay in the drawing, whereas the host's EditDelete deletes every selected item.
        /// </summary>
        public virtual bool EditDelete()
        {
            foreach (Note note in SelectionManager.Selected.OfType<Note>().ToList())
            {
                note.View.Notes.Remove(note);
                note.View = null;
            }
            SelectionManager.Selected.Clear();
            return true;
        }
    }

    public class DrawingDoc : ModelDoc2
    {
        [XmlElement("Sheet")] public List<Sheet> Sheets = new List<Sheet>();
        internal Sheet CurrentSheet;
        public event Func<int> DeleteSelectionPreNotify;

        internal void Link()
        {
            CurrentSheet = Sheets.FirstOrDefault();
            foreach (Sheet sheet in Sheets)
                foreach (View view in sheet.Views)
                {
                    view.Sheet = sheet;
                    foreach (DisplayDimension dim in view.DisplayDimensions) dim.View = view;
                    foreach (Note note in view.Notes) note.Link(this, view);
                }
        }

        public object GetCurrentSheet() => CurrentSheet;
        public object GetSheetNames() => Sheets.Select(s => s.Name).ToArray();
        /// <summary>
        /// Here this is the first drawing view of the current sheet; in the host, GetFirstView
        /// returns the sheet's own view, and the drawing views follow it through GetNextView.
        /// </summary>
        public object GetFirstView() => CurrentSheet.Views.FirstOrDefault();

        public bool ActivateSheet(string name)
        {
            Sheet sheet = Sheets.Find(s => s.Name == name);
            if (sheet == null) return false;
            CurrentSheet = sheet;
            return true;
        }

        public override bool SelectByName(int mark, string name)
        {
            View view = CurrentSheet.Views.Find(v => v.Name == name);
            if (view == null) return false;
            SelectionManager.Selected.Clear();
            SelectionManager.Selected.Add(view);
            return true;
        }

        public override bool EditDelete()
        {
            DeleteSelectionPreNotify?.Invoke();
            return base.EditDelete();
        }
    }

    public class Sheet
    {
        [XmlAttribute] public string Name;
        [XmlElement("View")] public List<View> Views = new List<View>();

        public string GetName() => Name;
    }

    public class View
    {
        [XmlAttribute] public string Name;
        [XmlAttribute] public double[] Position;
        [XmlElement("DisplayDimension")] public List<DisplayDimension> DisplayDimensions = new List<DisplayDimension>();
        [XmlElement("Gtol")] public List<Gtol> Gtols = new List<Gtol>();
        [XmlElement("Note")] public List<Note> Notes = new List<Note>();
        internal Sheet Sheet;

        public object GetFirstDisplayDimension() => DisplayDimensions.FirstOrDefault();
        public object GetGTols() => Gtols.Count == 0 ? null : Gtols.ToArray<object>();
        public object GetFirstNote() => Notes.FirstOrDefault();
        public object GetNextView() => Sheet.Views.ElementAtOrDefault(Sheet.Views.IndexOf(this) + 1);
    }

    public class DisplayDimension
    {
        [XmlAttribute] public int Type2;
        [XmlAttribute] public bool Inspection;
        [XmlAttribute] public bool ShowParenthesis;
        public Annotation Annotation;
        public DisplayData DisplayData;
        public Dimension Dimension;
        internal View View;

        public object GetDimension() => Dimension;
        public object GetAnnotation() => Annotation;
        public object GetDisplayData() => DisplayData;
        public object GetNext() => View.DisplayDimensions.ElementAtOrDefault(View.DisplayDimensions.IndexOf(this) + 1);
    }

    public class DisplayData
    {
        [XmlAttribute] public double[] TextPosition;

        // A dimension here has one text, at index 0.
        public object GetTextPositionAtIndex(int index) => index == 0 ? TextPosition : null;
    }

    public class Dimension
    {
        [XmlAttribute] public double Value;
        [XmlAttribute] public int ToleranceType;
        [XmlAttribute] public double[] LineDirection;

        public int GetToleranceType() => ToleranceType;
        public MathVector DimensionLineDirection => LineDirection == null ? null : new MathVector { ArrayData = LineDirection };
    }

    public class MathVector
    {
        public object ArrayData { get; set; }
    }

    public class Annotation
    {
        [XmlAttribute] public string Name;
        [XmlAttribute] public double[] Position;
        [XmlAttribute] public string Layer;
        internal ModelDoc2 Doc;
        internal object Owner;

        public string GetName() => Name;
        public object GetPosition() => Position;

        public bool SetPosition2(double x, double y, double z)
        {
            Position = new[] { x, y, z };
            return true;
        }

        public bool Select(bool append)
        {
            if (!append) Doc.SelectionManager.Selected.Clear();
            Doc.SelectionManager.Selected.Add(Owner);
            return true;
        }
    }

    public class Gtol
    {
        public Annotation Annotation;
        [XmlElement("Frame")] public List<Frame> Frames = new List<Frame>();

        public object GetAnnotation() => Annotation;
        // Frames are counted from 1.
        public object GetFrameValues(int frame) => Frames[frame - 1].Values;
        public object GetFrameSymbols3(int frame) => Frames[frame - 1].Symbols;
    }

    public class Frame
    {
        [XmlElement("Value")] public string[] Values = new string[0];
        [XmlElement("Symbol")] public string[] Symbols = new string[0];
    }

    public class Note
    {
        [XmlAttribute] public string Text;
        [XmlAttribute] public string TagName = "";
        [XmlAttribute] public int BalloonStyle;
        [XmlAttribute] public int BalloonSize;
        public Annotation Annotation;
        internal View View;

        internal void Link(ModelDoc2 doc, View view)
        {
            View = view;
            Annotation.Doc = doc;
            Annotation.Owner = this;
        }

        public string GetText() => Text;
        public object GetAnnotation() => Annotation;
        public object GetNext() => View?.Notes.ElementAtOrDefault(View.Notes.IndexOf(this) + 1);

        public bool SetBalloon(int style, int size)
        {
            BalloonStyle = style;
            BalloonSize = size;
            return true;
        }
    }

    public class SelectionMgr
    {
        internal List<object> Selected = new List<object>();

        public int GetSelectedObjectCount() => Selected.Count;
        // Indices are counted from 1.
        public object GetSelectedObject6(int index, int mark) => Selected.ElementAtOrDefault(index - 1);
    }

    public class LayerMgr
    {
        internal List<Layer> Layers;

        public Layer GetLayer(string name) => Layers.Find(l => l.Name == name);

        /// <summary>
        /// This stub ignores the description, colour, style and width and always creates the layer
        /// visible; the host's AddLayer applies them.
        /// </summary>
        public bool AddLayer(string name, string description, int color, int style, int width)
        {
            Layers.Add(new Layer { Name = name, Visible = true });
            return true;
        }
    }

    public class Layer
    {
        [XmlAttribute] public string Name;
        [XmlAttribute] public bool Visible;
    }
}
