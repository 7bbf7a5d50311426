// Stand-in for the Tablet-PC ink interop (MSINKAUTLib): a host for ink strokes that lets the keyboard code run; it has no handwriting recogniser, so Recognize always reports IRS_ProcessFailed.
namespace MSINKAUTLib
{
    /// <summary>Status of a recognition call.</summary>
    [Flags]
    public enum InkRecognitionStatus
    {
        IRS_NoError = 0,
        IRS_Interrupted = 1,
        IRS_ProcessFailed = 2,
        IRS_InkAddedFailed = 4,
        IRS_SetAutoCompletionModeFailed = 8,
        IRS_SetStrokesFailed = 16,
        IRS_SetGuideFailed = 32,
        IRS_SetFlagsFailed = 64,
        IRS_SetFactoidFailed = 128,
        IRS_SetPrefixSuffixFailed = 256,
        IRS_SetWordListFailed = 512
    }

    /// <summary>The pen or mouse that drew a stroke.</summary>
    public interface IInkCursor
    {
    }

    /// <summary>One stroke: the points the pen passed through.</summary>
    public interface IInkStrokeDisp
    {
        int ID { get; }
        IReadOnlyList<System.Drawing.Point> Points { get; }
    }

    /// <summary>A collection of strokes.</summary>
    public class InkStrokes
    {
        private readonly List<IInkStrokeDisp> _strokes;

        public InkStrokes(IEnumerable<IInkStrokeDisp> strokes)
        {
            _strokes = new List<IInkStrokeDisp>(strokes);
        }

        public int Count => _strokes.Count;

        public IInkStrokeDisp Item(int index) => _strokes[index];
    }

    /// <summary>The ink a collector holds: its strokes.</summary>
    public class InkDisp
    {
        private readonly List<IInkStrokeDisp> _strokes = new List<IInkStrokeDisp>();

        /// <summary>A snapshot of the strokes held now.</summary>
        public InkStrokes Strokes
        {
            get { lock (_strokes) return new InkStrokes(_strokes); }
        }

        public void AddStroke(IInkStrokeDisp stroke)
        {
            lock (_strokes) _strokes.Add(stroke);
        }

        /// <summary>Deletes the given strokes; null deletes them all.</summary>
        public void DeleteStrokes(InkStrokes strokes)
        {
            lock (_strokes)
            {
                if (strokes == null)
                {
                    _strokes.Clear();
                    return;
                }
                for (int i = 0; i < strokes.Count; i++)
                    _strokes.Remove(strokes.Item(i));
            }
        }
    }

    /// <summary>Collects ink drawn on a window.</summary>
    public class InkCollector
    {
        public InkDisp Ink { get; set; } = new InkDisp();

        /// <summary>True while a stroke is being drawn.</summary>
        public bool CollectingInk { get; set; }
    }

    /// <summary>One recognition alternate.</summary>
    public interface IInkRecognitionAlternate
    {
        string String { get; }
    }

    /// <summary>The alternates of a recognition result, best first.</summary>
    public interface IInkRecognitionAlternates
    {
        int Count { get; }
        IInkRecognitionAlternate Item(int index);
    }

    /// <summary>A recognition result.</summary>
    public interface IInkRecognitionResult
    {
        string TopString { get; }
        IInkRecognitionAlternates AlternatesFromSelection(int selectionStart, int selectionLength, int maximumAlternates);
    }

    /// <summary>A recogniser context: the strokes to recognise.</summary>
    public interface IInkRecognizerContext
    {
        InkStrokes Strokes { get; set; }
        IInkRecognitionResult Recognize(ref InkRecognitionStatus recognitionStatus);
    }

    /// <summary>
    /// Recogniser context. This host has no handwriting recogniser (it is a Windows component),
    /// so recognition fails with IRS_ProcessFailed and returns no result.
    /// </summary>
    public class InkRecognizerContextClass : IInkRecognizerContext
    {
        public InkStrokes Strokes { get; set; }

        public IInkRecognitionResult Recognize(ref InkRecognitionStatus recognitionStatus)
        {
            recognitionStatus = InkRecognitionStatus.IRS_ProcessFailed;
            return null;
        }
    }
}
