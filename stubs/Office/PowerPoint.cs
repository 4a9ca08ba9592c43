// Stand-in for PowerPoint, the host program: plain classes with only the members the add-in calls.
// Editing commands (copy, paste, insert from file) are accepted and do nothing.
using System.Collections.Generic;
using Microsoft.Office.Core;

namespace Microsoft.Office.Core
{
    public enum MsoTriState
    {
        msoFalse,
        msoTrue
    }

    public class CommandBars
    {
        /// <summary>
        /// This does nothing here, whereas PowerPoint runs the built-in command that the idMso
        /// names.
        /// </summary>
        public void ExecuteMso(string command)
        {
        }
    }
}

namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpSelectionType
    {
        ppSelectionNone,
        ppSelectionShapes
    }

    public class Application
    {
        public int HWND { get; set; }
        public DocumentWindow ActiveWindow { get; set; } = new DocumentWindow();
        public Presentation ActivePresentation { get; set; } = new Presentation();
        public Presentations Presentations { get; } = new Presentations();
        public DocumentWindows Windows { get; } = new DocumentWindows();
        public CommandBars CommandBars { get; } = new CommandBars();
    }

    public class DocumentWindow
    {
        public View View { get; } = new View();
        public Selection Selection { get; } = new Selection();

        public void Activate()
        {
        }
    }

    /// <summary>PowerPoint's collections count from 1.</summary>
    public class DocumentWindows
    {
        private readonly List<DocumentWindow> items = new List<DocumentWindow> { new DocumentWindow() };
        public int Count => items.Count;
        public DocumentWindow this[int index] => items[index - 1];
    }

    public class View
    {
        public Slide Slide { get; set; } = new Slide();
    }

    public class Selection
    {
        public PpSelectionType Type { get; set; }
        public ShapeRange ShapeRange { get; } = new ShapeRange();

        public void Unselect()
        {
        }
    }

    public class Presentations
    {
        /// <summary>
        /// The stub ignores the file and the flags and returns a blank presentation, whereas
        /// PowerPoint opens the file and fails when it cannot.
        /// </summary>
        public Presentation Open(string file, MsoTriState readOnly, MsoTriState untitled, MsoTriState withWindow)
        {
            return new Presentation();
        }

        public Presentation Add(MsoTriState withWindow)
        {
            return new Presentation();
        }
    }

    public class Presentation
    {
        public PageSetup PageSetup { get; } = new PageSetup();
        public Slides Slides { get; } = new Slides();
        public Master SlideMaster { get; } = new Master();

        public void Close()
        {
        }
    }

    public class PageSetup
    {
        public float SlideWidth { get; set; } = 960;
        public float SlideHeight { get; set; } = 540;
    }

    public class Slides
    {
        private readonly List<Slide> items = new List<Slide>();
        public int Count => items.Count;
        public Slide this[int index] => items[index - 1];

        /// <summary>
        /// No slides are inserted and the stub returns 0, whereas PowerPoint inserts the file's
        /// slides and returns how many it inserted.
        /// </summary>
        public int InsertFromFile(string file, int index, int first, int last)
        {
            return 0;
        }

        public SlideRange Range(int[] indexes)
        {
            return new SlideRange();
        }

        public Slide AddSlide(int index, CustomLayout layout)
        {
            var slide = new Slide();
            items.Insert(index - 1, slide);
            return slide;
        }
    }

    public class SlideRange
    {
        public void Copy()
        {
        }
    }

    public class Master
    {
        public CustomLayouts CustomLayouts { get; } = new CustomLayouts();
    }

    public class CustomLayouts
    {
        public CustomLayout this[int index] => new CustomLayout();
    }

    public class CustomLayout
    {
    }

    public class Slide
    {
        public Shapes Shapes { get; } = new Shapes();

        public void Select()
        {
        }

        public void Delete()
        {
        }
    }

    public class Shapes
    {
        private readonly List<Shape> items = new List<Shape>();
        public int Count => items.Count;
        public Shape this[int index] => items[index - 1];

        /// <summary>
        /// The file is ignored and the shape keeps the size it was given, whereas PowerPoint loads
        /// the picture and fails when the file is missing.
        /// </summary>
        public Shape AddPicture(string file, MsoTriState link, MsoTriState save, float left, float top, float width, float height)
        {
            var shape = new Shape { Left = left, Top = top, Width = width, Height = height };
            items.Add(shape);
            return shape;
        }

        public ShapeRange Paste()
        {
            return new ShapeRange();
        }
    }

    /// <summary>
    /// This range is indexed from 0, as a List is, while PowerPoint's ShapeRange counts from 1.
    /// </summary>
    public class ShapeRange : List<Shape>
    {
    }

    public class Shape
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public float Left { get; set; }
        public float Top { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        public FillFormat Fill { get; } = new FillFormat();

        public void Copy()
        {
        }

        public void Delete()
        {
        }
    }

    public class FillFormat
    {
        public ColorFormat BackColor { get; set; } = new ColorFormat();
        public ColorFormat ForeColor { get; set; } = new ColorFormat();
    }

    public class ColorFormat
    {
    }
}
