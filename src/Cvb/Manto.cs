using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Cvb
{
    /// <summary>
    /// C# bindings interface definition for Manto.
    /// </summary>
    public class Manto
    {
        #region [Constants]

        // overall constants
        private const int STRINGLENGTH = 256;    // maximum length of a string

        #endregion

        #region [Custom Types]

        // MantoOBJ class: base class for handle operators of derived types
        [StructLayout(LayoutKind.Sequential)]
        public abstract class MantoOBJ
        {
            /// <summary>
            /// Raw native handle. Every wrapper method passes it on unchanged. Nothing in this
            /// class frees it; the Release methods or the Shared wrappers are responsible for that.
            /// </summary>
            internal IntPtr _handle;

            public MantoOBJ(int handle)
            {
                _handle = new IntPtr(handle);
            }

            public MantoOBJ(long handle)
            {
                _handle = new IntPtr(handle);
            }

            public MantoOBJ(IntPtr handle)
            {
                _handle = handle;
            }

            /// <summary>
            /// Copies only the handle value, so both objects then refer to the same native object.
            /// A null argument throws here, unlike the implicit conversions below.
            /// </summary>
            public MantoOBJ(MantoOBJ handle)
            {
                _handle = handle.ToIntPtr();
            }

            /// <summary>
            /// A null wrapper converts to 0 instead of throwing. In a 64-bit process,
            /// IntPtr.ToInt32 throws OverflowException when the handle does not fit in 32 bits, so
            /// prefer the IntPtr or long conversions there.
            /// </summary>
            public static implicit operator int(MantoOBJ obj)
            {
                return (obj != null) ? obj._handle.ToInt32() : 0;
            }

            public static implicit operator long(MantoOBJ obj)
            {
                return (obj != null) ? obj._handle.ToInt64() : 0;
            }

            /// <summary>
            /// Every call into the native library goes through this conversion, so a null wrapper
            /// reaches native code as a zero handle.
            /// </summary>
            public static implicit operator IntPtr(MantoOBJ obj)
            {
                return (obj != null) ? obj._handle : IntPtr.Zero;
            }

            /// <summary>
            /// Throws OverflowException in a 64-bit process when the handle value exceeds the Int32
            /// range.
            /// </summary>
            public int ToInt32()
            {
                return _handle.ToInt32();
            }

            public long ToInt64()
            {
                return _handle.ToInt64();
            }

            public IntPtr ToIntPtr()
            {
                return _handle;
            }

            public override string ToString()
            {
                return _handle.ToString();
            }
        }

        // Data structures for Manto
        public class MCF : MantoOBJ
        {
            public MCF(int handle)
                : base(handle) { }

            public MCF(long handle)
                : base(handle) { }

            public MCF(IntPtr handle)
                : base(handle) { }

            /// <summary>
            /// Same rule as the base copy constructor: a null argument throws, and the new wrapper
            /// shares the handle without adding a reference.
            /// </summary>
            public MCF(MCF handle)
                : base(handle.ToIntPtr()) { }
            // safe casts between long, int, IntPtr and MCF
            public static implicit operator MCF(int handle)
            {
                return new MCF(handle);
            }

            public static implicit operator MCF(long handle)
            {
                return new MCF(handle);
            }

            public static implicit operator MCF(IntPtr handle)
            {
                return new MCF(handle);
            }
        }

        public class SIL : MantoOBJ
        {
            public SIL(int handle)
                : base(handle) { }

            public SIL(long handle)
                : base(handle) { }

            public SIL(IntPtr handle)
                : base(handle) { }

            /// <summary>
            /// A null argument throws, and the handle is shared without a reference-count change.
            /// </summary>
            public SIL(SIL handle)
                : base(handle.ToIntPtr()) { }
            // safe casts between long, int, IntPtr and SIL
            public static implicit operator SIL(int handle)
            {
                return new SIL(handle);
            }

            public static implicit operator SIL(long handle)
            {
                return new SIL(handle);
            }

            public static implicit operator SIL(IntPtr handle)
            {
                return new SIL(handle);
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public class SEARCHRESULTS : MantoOBJ
        {
            public SEARCHRESULTS(int handle)
                : base(handle) { }

            public SEARCHRESULTS(long handle)
                : base(handle) { }

            public SEARCHRESULTS(IntPtr handle)
                : base(handle) { }

            /// <summary>
            /// A null argument throws, and the handle is shared without a reference-count change.
            /// </summary>
            public SEARCHRESULTS(SEARCHRESULTS handle)
                : base(handle.ToIntPtr()) { }
            // safe casts between long, int, IntPtr and SEARCHRESULTS
            public static implicit operator SEARCHRESULTS(int handle)
            {
                return new SEARCHRESULTS(handle);
            }

            public static implicit operator SEARCHRESULTS(long handle)
            {
                return new SEARCHRESULTS(handle);
            }

            public static implicit operator SEARCHRESULTS(IntPtr handle)
            {
                return new SEARCHRESULTS(handle);
            }
        }

        /// <summary>
        /// Passed to native code as its int value (0, 1, 2), so the order and values must not
        /// change.
        /// </summary>
        public enum TDecisionBoundary
        {
            TDB_Soft = 0,
            TDB_Medium,
            TDB_Hard
        };

        /// <summary>
        /// Read from native records as a 4-byte int. The declaration order fixes the numeric values
        /// 0 to 4, so entries must not be reordered or inserted.
        /// </summary>
        public enum LFPState : int
        {
            LFPLearning,
            LFPSearchAll,
            LFPUpdating,
            LFPFinished,
            LFPInterrupted
        };

        #endregion

        #region Manto.Search - SEARCH COMMANDS
        public static class Search
        {
            // the search callback of each classifier, kept referenced while native code may call it
            private static readonly System.Collections.Concurrent.ConcurrentDictionary<IntPtr, TMantoNotify> searchCallbacks = new System.Collections.Concurrent.ConcurrentDictionary<IntPtr, TMantoNotify>();

            // SEARCH COMMANDS 
            /// <summary>
            /// Create a Manto Classifier File from a List of Images using the given control word and
            /// the specified decision algorithm. Note that the resulting classifier may be a member of
            /// a mutually agreeing class (in the case a ..@Letters, ..@Digits, or ..@Alpha mantocontrol
            /// word is used).
            /// </summary>
            /// <param name="sil">The image list that defines the samples for learning.</param>
            /// <param name="mantoControlWord">A string defining the manto control word to be used.
            /// If the string doesn't contain a '%' character, the control word is practically defining
            /// the char range for the resulting classifier. In this case the size specified in the SIL is used.
            /// If the size contains a '%', the string defines the control pixel positions to use for learning.
            /// Digits at the right position of the control word designate the vicinity to produce additional learning samples.</param>
            /// <param name="fNotify">For progress notification. If fNotify returns 0 the search should be immediately
            /// interrupted and FALSE should be returned. The function may be nil, processing
            /// is not interrupted then. pPrivate is stored into the notifyData record so that the client gets
            /// a chance of interrupting the search.</param>
            /// <param name="pPrivate">This value is stored inside the notifyData record and passed
            /// again to the function fNotify. It should be pointing onto a record of type
            /// TLrnFPNotifyRec.</param>
            /// <param name="boundary">Constant that describes how the decision boundary should be
            /// learned for this classifier. Will usually be set to TDB_Soft.</param>
            /// <param name="mcf">Returned MCF</param>
            /// <returns>True on success.</returns>
            public static bool CreateMCFromImageList(SIL sil, String mantoControlWord, TMantoNotify fNotify,
                                        IntPtr pPrivate, TDecisionBoundary boundary, out MCF mcf)
            {
                // The plain-handle variant copies the out value even when the call fails. Callers
                // must test the return value before using mcf, which may then be a wrapper around
                // a zero handle.
                IntPtr handle = IntPtr.Zero;
                bool success = Evtetix.Cvb.MantoLib.CreateMCFromImageList((IntPtr)sil, mantoControlWord, fNotify, pPrivate, (int)boundary, out handle);
                mcf = (MCF)handle;
                return success;
            }
            /// <summary>
            /// Create a Manto Classifier File from a List of Images using the given control word and
            /// the specified decision algorithm. Note that the resulting classifier may be a member of
            /// a mutually agreeing class (in the case a ..@Letters, ..@Digits, or ..@Alpha mantocontrol
            /// word is used).
            /// </summary>
            /// <param name="sil">The image list that defines the samples for learning.</param>
            /// <param name="mantoControlWord">A string defining the manto control word to be used.
            /// If the string doesn't contain a '%' character, the control word is practically defining
            /// the char range for the resulting classifier. In this case the size specified in the SIL is used.
            /// If the size contains a '%', the string defines the control pixel positions to use for learning.
            /// Digits at the right position of the control word designate the vicinity to produce additional learning samples.</param>
            /// <param name="fNotify">For progress notification. If fNotify returns 0 the search should be immediately
            /// interrupted and FALSE should be returned. The function may be nil, processing
            /// is not interrupted then. pPrivate is stored into the notifyData record so that the client gets
            /// a chance of interrupting the search.</param>
            /// <param name="pPrivate">This value is stored inside the notifyData record and passed
            /// again to the function fNotify. It should be pointing onto a record of type
            /// TLrnFPNotifyRec.</param>
            /// <param name="boundary">Constant that describes how the decision boundary should be
            /// learned for this classifier. Will usually be set to TDB_Soft.</param>
            /// <param name="mcf">Returned shared MCF, null on failure</param>
            /// <returns>True on success.</returns>
            public static bool CreateMCFromImageList(SIL sil, String mantoControlWord, TMantoNotify fNotify,
                                        IntPtr pPrivate, TDecisionBoundary boundary, out SharedMCF mcf)
            {
                IntPtr handle = IntPtr.Zero;
                bool success = Evtetix.Cvb.MantoLib.CreateMCFromImageList((IntPtr)sil, mantoControlWord, fNotify, pPrivate, (int)boundary, out handle);
                // The shared variant wraps the handle only on success, so a failure yields null
                // instead of a wrapper around an invalid handle.
                if (success)
                    mcf = new SharedMCF(handle, false);
                else
                    mcf = null;
                return success;
            }



            /// <summary>
            /// Increment the reference counter of a classifier.
            /// </summary>
            /// <param name="mcf">The classifier to increment the reference count.</param>
            public static void ShareMC(MCF mcf)
            {
                Evtetix.Cvb.MantoLib.ShareMC((IntPtr)mcf);
            }
            /// <summary>
            /// Marked obsolete with error set to true, so any call resolving to this overload fails
            /// to compile. The throw is reached only through reflection. This keeps manual
            /// reference counting away from objects whose lifetime the Shared wrapper manages.
            /// </summary>
            [Obsolete("using ShareMC on a SharedMCF object is not allowed", true)]
            public static int ShareMC(SharedMCF mcf)
            {
                throw new InvalidOperationException();
            }

            /// <summary>
            /// Decrement the reference counter and free all resources associated with the
            /// classifier if the reference count is zero. Note that all shared images will be
            /// revoked called with this function.
            /// </summary>
            /// <param name="mcf">The classifier to release</param>
            public static void ReleaseMC(MCF mcf)
            {
                // Once the count reaches zero, any other wrapper still holding this handle refers
                // to freed memory.
                Evtetix.Cvb.MantoLib.ReleaseMC((IntPtr)mcf);
            }
            /// <summary>
            /// Compile-time block, same reason as the ShareMC overload above.
            /// </summary>
            [Obsolete("using ReleaseMC on a SharedMCF object is not allowed", true)]
            public static int ReleaseMC(SharedMCF mcf)
            {
                throw new InvalidOperationException();
            }

            /// <summary>
            /// Loads a classifier from file
            /// </summary>
            /// <param name="filename">The name of the file to load the classifier from.</param>
            /// <param name="mcf">The returned classifier</param>
            /// <returns>True if no errors occured, else False.</returns>
            public static bool LoadMC(String filename, out MCF mcf)
            {
                IntPtr handle = IntPtr.Zero;
                // As in CreateMCFromImageList, mcf is assigned whatever handle came back,
                // including on failure.
                bool success = Evtetix.Cvb.MantoLib.LoadMC(filename, out handle);
                mcf = (MCF)handle;
                return success;
            }
            /// <summary>
            /// Loads a classifier from file
            /// </summary>
            /// <param name="filename">The name of the file to load the classifier from.</param>
            /// <param name="mcf">The returned shared classifier</param>
            /// <returns>True if no errors occured, else False.</returns>
            public static bool LoadMC(String filename, out SharedMCF mcf)
            {
                IntPtr handle = IntPtr.Zero;
                bool success = Evtetix.Cvb.MantoLib.LoadMC(filename, out handle);
                if (success)
                    mcf = new SharedMCF(handle, false);
                else
                    mcf = null;
                return success;
            }

            /// <summary>
            /// Stores a classifier to file.
            /// </summary>
            /// <param name="filename">The filename.</param>
            /// <param name="mcf">The classifier.</param>
            /// <returns>True if no errors occured, else False.</returns>
            public static bool StoreMC(String filename, MCF mcf)
            {
                return Evtetix.Cvb.MantoLib.StoreMC(filename, (IntPtr)mcf);
            }

            /// <summary>
            /// Searchs the character in the rectangle
            /// </summary>
            /// <param name="mcf">The classifier</param>
            /// <param name="img">Image to search</param>
            /// <param name="left">The rectangle left</param>
            /// <param name="top">The rectangle top</param>
            /// <param name="right">The rectangle right</param>
            /// <param name="bottom">The rectangle bottom</param>
            /// <param name="vote">Use mutually agreeing classes</param>
            /// <param name="dotSensitivity">Ignores missing punctuation in the image if true.</param>
            /// <param name="createResultImage">If true, the resulting image passed is generated by using the class of the best match.</param>
            /// <param name="xPos">returned best match x position in the image</param>
            /// <param name="yPos">returned best match y position in the image</param>
            /// <param name="quality">returned confidence level of the best match</param>
            /// <param name="classID">returned classifier that matches best</param>
            /// <param name="resultImage">Result image (generated one if appropriate flag set. Else, this is the image passed in)</param>
            /// <returns>True on success.</returns>
            /// <remarks>
            /// If True is passed to the createResultImage parameter, the resulting image passed is generated by using 
            /// the class of the best match. It will contain this class able at the position the search
            /// matched (when using the same image again for another search at the returned xPos, yPos
            /// position the same character (but a better match) should be found). The returned resultImage
            /// should not be the same image as the  img passed to the resultImage parameter.
            /// </remarks>
            public static bool MCSearch(MCF mcf, Image.IMG img, int left, int top, int right, int bottom, bool vote,
                                bool dotSensitivity, bool createResultImage,
                                out double xPos, out double yPos, out double quality, out String classID,
                                out Image.IMG resultImage)
            {
                IntPtr handle = IntPtr.Zero;
                // The native call writes the class ID into this buffer, and STRINGLENGTH (256)
                // characters is its capacity. An ID longer than the native side allows for would
                // not fit.
                StringBuilder classBuffer = new StringBuilder(STRINGLENGTH);
                bool success = Evtetix.Cvb.MantoLib.MCSearch((IntPtr)mcf, (IntPtr)img, left, top, right, bottom, vote, dotSensitivity, createResultImage,
                                out xPos, out yPos, out quality, classBuffer, out handle);
                classID = classBuffer.ToString();
                // Falls back to the input image when the call fails or returns no image. A caller
                // cannot tell from resultImage alone whether a new image was created. If it is not
                // the same object as img, it is a separate native image.
                resultImage = (success && handle != IntPtr.Zero) ? (Image.IMG)handle : img;
                return success;
            }
            /// <summary>
            /// Searchs the character in the rectangle
            /// </summary>
            /// <param name="mcf">The classifier</param>
            /// <param name="img">Image to search</param>
            /// <param name="left">The rectangle left</param>
            /// <param name="top">The rectangle top</param>
            /// <param name="right">The rectangle right</param>
            /// <param name="bottom">The rectangle bottom</param>
            /// <param name="vote">Use mutually agreeing classes</param>
            /// <param name="dotSensitivity">Ignores missing punctuation in the image if true.</param>
            /// <param name="createResultImage">If true, the resulting image passed is generated by using the class of the best match.</param>
            /// <param name="xPos">returned best match x position in the image</param>
            /// <param name="yPos">returned best match y position in the image</param>
            /// <param name="quality">returned confidence level of the best match</param>
            /// <param name="classID">returned classifier that matches best</param>
            /// <param name="resultImage">Shared Result image (generated one if appropriate flag set. Else, this is the image passed in)</param>
            /// <returns>True on success.</returns>
            /// <remarks>
            /// If True is passed to the createResultImage parameter, the resulting image passed is generated by using 
            /// the class of the best match. It will contain this class able at the position the search
            /// matched (when using the same image again for another search at the returned xPos, yPos
            /// position the same character (but a better match) should be found). The returned resultImage
            /// should not be the same image as the  img passed to the resultImage parameter.
            /// </remarks>
            public static bool MCSearch(MCF mcf, Image.IMG img, int left, int top, int right, int bottom, bool vote,
                                bool dotSensitivity, bool createResultImage,
                                out double xPos, out double yPos, out double quality, out String classID,
                                out SharedImg resultImage)
            {
                IntPtr handle = IntPtr.Zero;
                StringBuilder classBuffer = new StringBuilder(STRINGLENGTH);
                bool success = Evtetix.Cvb.MantoLib.MCSearch((IntPtr)mcf, (IntPtr)img, left, top, right, bottom, vote, dotSensitivity, createResultImage,
                                out xPos, out yPos, out quality, classBuffer, out handle);
                classID = classBuffer.ToString();
                // As in the plain overload, img stands in when no image was created; it is shared so
                // that disposing the wrapper gives back only its own reference. Null on failure.
                if (success)
                    resultImage = (handle != IntPtr.Zero) ? new SharedImg(handle, false) : new SharedImg((IntPtr)img);
                else
                    resultImage = null;
                return success;
            }



            /// <summary>
            /// Queries the class number of a char.
            /// </summary>
            /// <param name="mcf">The classifier.</param>
            /// <param name="classID">The class to get the number of.</param>
            /// <returns>The class number or -1 if not found.</returns>
            public static int MCClassIDToClassIndex(MCF mcf, String classID)
            {
                return Evtetix.Cvb.MantoLib.MCClassIDToClassIndex((IntPtr)mcf, classID);
            }

            /// <summary>
            /// Queries the class id of a char.
            /// </summary>
            /// <param name="mcf">The classifier.</param>
            /// <param name="classIndex">The class number.</param>
            /// <returns>The class id.</returns>
            public static unsafe String MCClassIndexToClassID(MCF mcf, int classIndex)
            {
                // The returned pointer is read as a null-terminated 8-bit string in the system
                // ANSI code page and copied into a managed string. The native buffer itself is not
                // freed here.
                sbyte* classID = (sbyte*)Evtetix.Cvb.MantoLib.MCClassIndexToClassID((IntPtr)mcf, classIndex).ToPointer();
                return new String(classID);
            }

            /// <summary>
            /// Test a classifier with an image list
            /// </summary>
            /// <param name="mcf">The classifier to be tested.</param>
            /// <param name="testList">The image list to be used for testing.</param>
            /// <param name="vote">TRUE searches for mutually agreeing classes.</param>
            /// <param name="errorRate">The resulting error rate.</param>
            /// <returns>True if no error occurs, False otherwise.</returns>
            public static bool MCTestCLFWithImageList(MCF mcf, SIL testList, bool vote, out double errorRate)
            {
                return Evtetix.Cvb.MantoLib.MCTestCLFWithImageList((IntPtr)mcf, (IntPtr)testList, vote, out errorRate);
            }

            /// <summary>
            /// Queries the geometrical properties of the ROI.
            /// </summary>
            /// <param name="mcf">The classifier.</param>
            /// <param name="width">The width of the ROI.</param>
            /// <param name="height">The height of the ROI.</param>
            /// <param name="x">The x position of the ROI.</param>
            /// <param name="y">The y position of the ROI.</param>
            /// <param name="dimension">The dimension of the ROI.</param>
            public static void GetMCDimensions(MCF mcf, out int width, out int height, out int x, out int y, out int dimension)
            {
                Evtetix.Cvb.MantoLib.GetMCDimensions((IntPtr)mcf, out width, out height, out x, out y, out dimension);
            }

            /// <summary>
            /// Queries the number of classes in a classifier.
            /// </summary>
            /// <param name="mcf">The classifier.</param>
            /// <returns>The number of classes.</returns>
            public static int GetMCNumClasses(MCF mcf)
            {
                return Evtetix.Cvb.MantoLib.GetMCNumClasses((IntPtr)mcf);
            }

            /// <summary>
            /// Queries the control word of a classifier.
            /// </summary>
            /// <param name="mcf">The classifier.</param>
            /// <returns>The control word which was used to generate the classifier.</returns>
            public static unsafe String GetMCControlword(MCF mcf)
            {
                // Same pointer-to-string copy as MCClassIndexToClassID. The text must be
                // null-terminated ANSI.
                sbyte* controlWord = (sbyte*)Evtetix.Cvb.MantoLib.GetMCControlword((IntPtr)mcf).ToPointer();
                return new String(controlWord);
            }

            /// <summary>
            /// Assign a comment to a classifier.
            /// </summary>
            /// <param name="mcf">The classifier.</param>
            /// <param name="comment">The string to be assigned.</param>
            public static void SetMCComment(MCF mcf, String comment)
            {
                Evtetix.Cvb.MantoLib.SetMCComment((IntPtr)mcf, comment);
            }

            /// <summary>
            /// Retrieve a comment assigned to a classifier.
            /// </summary>
            /// <param name="mcf">The classifier.</param>
            /// <returns>The string assigned.</returns>
            public static unsafe String GetMCComment(MCF mcf)
            {
                // Same pointer-to-string copy. The comment must be null-terminated ANSI.
                sbyte* comment = (sbyte*)Evtetix.Cvb.MantoLib.GetMCComment((IntPtr)mcf).ToPointer();
                return new String(comment);
            }

            /// <summary>
            /// Query the learning result.
            /// </summary>
            /// <param name="mcf">The classifier.</param>
            /// <returns>A percentage value indicating the learning result.</returns>
            public static double GetMCLearnResult(MCF mcf)
            {
                return Evtetix.Cvb.MantoLib.GetMCLearnResult((IntPtr)mcf);
            }

            /// <summary>
            /// Sets the excluded class.
            /// </summary>
            /// <param name="mcf">The classifier.</param>
            /// <param name="classID">The class to exclude from agreeing classes.</param>
            public static void SetMCExcludedClass(MCF mcf, String classID)
            {
                Evtetix.Cvb.MantoLib.SetMCExcludedClass((IntPtr)mcf, classID);
            }

            /// <summary>
            /// Gets the excluded class.
            /// </summary>
            /// <param name="mcf">The classifier.</param>
            /// <returns>The excluded class.</returns>
            public static unsafe String GetMCExcludedClass(MCF mcf)
            {
                // Same pointer-to-string copy of a native null-terminated ANSI string.
                sbyte* classID = (sbyte*)Evtetix.Cvb.MantoLib.GetMCExcludedClass((IntPtr)mcf).ToPointer();
                return new String(classID);
            }

            /// <summary>
            /// Queries a classifiers boundary type.
            /// </summary>
            /// <param name="mcf">The classifier.</param>
            /// <returns>The classifier type (see TDecisionBoundary).</returns>
            public static TDecisionBoundary GetMCBoundaryType(MCF mcf)
            {
                // The native int is cast without a range check. A value outside 0 to 2 yields an
                // undefined TDecisionBoundary member.
                return (TDecisionBoundary)Evtetix.Cvb.MantoLib.GetMCBoundaryType((IntPtr)mcf);
            }



            /// <summary>
            /// This functions like MC Search but returns more than the best match.
            /// </summary>
            /// <param name="mcf">The 'manto class file' containing the classifier(s)</param>
            /// <param name="img">The image to start search</param>
            /// <param name="left">The ( left, top, right, bottom) define the search region in image ( like the ccut operation )</param>
            /// <param name="vote">TRUE searches using the mutually agreeing classes</param>
            /// <param name="dotSensitivity">True searches for punctuation occurence in the image</param>
            /// <param name="maxCount">How many matches should at most be returned</param>
            /// <param name="threshold">How obscure should the match be ( for example 0.5)</param>
            /// <param name="searchID">Assign an ID that identifies this search</param>
            /// <param name="results">the search results</param>
            /// <returns>True on success</returns>
            public static bool MCSearchAll(MCF mcf, Image.IMG img, int left, int top, int right, int bottom, bool vote, 
                                bool dotSensitivity, int maxCount, double threshold, int searchID, out SEARCHRESULTS results)
            {
                IntPtr handle = IntPtr.Zero;
                bool success = Evtetix.Cvb.MantoLib.MCSearchAll((IntPtr)mcf, (IntPtr)img, left, top, right, bottom, vote,
                                dotSensitivity, maxCount, threshold, searchID, out handle);
                // results is assigned even on failure. Check the return value before reading from
                // or releasing it.
                results = (SEARCHRESULTS)handle;
                return success;
            }
            /// <summary>
            /// This functions like MC Search but returns more than the best match.
            /// </summary>
            /// <param name="mcf">The 'manto class file' contaning the classifier(s)</param>
            /// <param name="img">The image to start search</param>
            /// <param name="left">The ( left, top, right, bottom) define the search region in image ( like the ccut operation )</param>
            /// <param name="vote">TRUE searches using the mutually agreeing classes</param>
            /// <param name="dotSensitivity">True searches for punctuation occurence in the image</param>
            /// <param name="maxCount">How many matches should at most be returned</param>
            /// <param name="threshold">How obscure should the match be ( for example 0.5)</param>
            /// <param name="searchID">Assign an ID that identifies this search</param>
            /// <param name="results">the shared search results, null on failure</param>
            /// <returns>True on success</returns>
            public static bool MCSearchAll(MCF mcf, Image.IMG img, int left, int top, int right, int bottom, bool vote, 
                                bool dotSensitivity, int maxCount, double threshold, int searchID, out SharedMantoResults results)
            {
                IntPtr handle = IntPtr.Zero;
                bool success = Evtetix.Cvb.MantoLib.MCSearchAll((IntPtr)mcf, (IntPtr)img, left, top, right, bottom, vote,
                                dotSensitivity, maxCount, threshold, searchID, out handle);
                // On success the results are wrapped in SharedMantoResults, and on failure results
                // is null.
                if (success)
                    results = new SharedMantoResults(handle);
                else
                    results = null;
                return success;
            }

            /// <summary>
            /// This functions like MC Search but returns more than the best match.
            /// </summary>
            /// <param name="mcf">The 'manto class file' containing the classifier(s)</param>
            /// <param name="img">The image to start search</param>
            /// <param name="left">The ( left, top, right, bottom) define the search region in image ( like the ccut operation )</param>
            /// <param name="top">The ( left, top, right, bottom) define the search region in image ( like the ccut operation )</param>
            /// <param name="right">The ( left, top, right, bottom) define the search region in image ( like the ccut operation )</param>
            /// <param name="bottom">The ( left, top, right, bottom) define the search region in image ( like the ccut operation )</param>
            /// <param name="vote">TRUE searches using the mutually agreeing classes</param>
            /// <param name="dotSensitivity">True searches for punctuation occurence in the image</param>
            /// <param name="maxCount">How many matches should at most be returned</param>
            /// <param name="threshold">How obscure should the match be ( for example 0.5)</param>
            /// <param name="searchID">Assign an ID that identifies this search</param>
            /// <param name="granularity">granularity</param>
            /// <param name="results">the search results</param>
            /// <returns>True on success</returns>
            /// <remarks>granularity is the minimum distance in pixels between search matches</remarks>
            public static bool MCSearchAllEx(MCF mcf, Image.IMG img, int left, int top, int right, int bottom, bool vote, 
                                    bool dotSensitivity, int maxCount, double threshold, int searchID,
                                    int granularity, out SEARCHRESULTS results)
            {
                IntPtr handle = IntPtr.Zero;
                bool success = Evtetix.Cvb.MantoLib.MCSearchAllEx((IntPtr)mcf, (IntPtr)img, left, top, right, bottom, vote,
                                    dotSensitivity, maxCount, threshold, searchID, granularity, out handle);
                // Assigned regardless of success, as in MCSearchAll.
                results = (SEARCHRESULTS)handle;
                return success;
            }
            /// <summary>
            /// This functions like MC Search but returns more than the best match.
            /// </summary>
            /// <param name="mcf">The 'manto class file' containing the classifier(s)</param>
            /// <param name="img">The image to start search</param>
            /// <param name="left">The ( left, top, right, bottom) define the search region in image ( like the ccut operation )</param>
            /// <param name="top">The ( left, top, right, bottom) define the search region in image ( like the ccut operation )</param>
            /// <param name="right">The ( left, top, right, bottom) define the search region in image ( like the ccut operation )</param>
            /// <param name="bottom">The ( left, top, right, bottom) define the search region in image ( like the ccut operation )</param>
            /// <param name="vote">TRUE searches using the mutually agreeing classes</param>
            /// <param name="dotSensitivity">True searches for punctuation occurence in the image</param>
            /// <param name="maxCount">How many matches should at most be returned</param>
            /// <param name="threshold">How obscure should the match be ( for example 0.5)</param>
            /// <param name="searchID">Assign an ID that identifies this search</param>
            /// <param name="granularity">granularity</param>
            /// <param name="results">the shared search results, null on failure</param>
            /// <returns>True on success</returns>
            /// <remarks>granularity is the minimum distance in pixels between search matches</remarks>
            public static bool MCSearchAllEx(MCF mcf, Image.IMG img, int left, int top, int right, int bottom, bool vote, 
                                bool dotSensitivity, int maxCount, double threshold, int searchID,
                                int granularity, out SharedMantoResults results)
            {
                IntPtr handle = IntPtr.Zero;
                bool success = Evtetix.Cvb.MantoLib.MCSearchAllEx((IntPtr)mcf, (IntPtr)img, left, top, right, bottom, vote,
                                dotSensitivity, maxCount, threshold, searchID, granularity, out handle);
                // Null on failure, a wrapper on success.
                if (success)
                    results = new SharedMantoResults(handle);
                else
                    results = null;
                return success;
            }

            /// <summary>
            /// Sets the search callback.
            /// </summary>
            /// <param name="mcf">The classifier.</param>
            /// <param name="notifyData">The callback data record containing the callback that will be called periodically.</param>
            /// <param name="fNotify">The callback called periodically when searching</param>
            public static void SetMCSearchCallback(MCF mcf, ref TMantoNotifyRec notifyData, TMantoNotify fNotify)
            {
                // The delegate is handed to native code that calls it later during searches, so it
                // stays referenced here until another callback is set for the classifier.
                searchCallbacks[(IntPtr)mcf] = fNotify;
                Evtetix.Cvb.MantoLib.SetMCSearchCallback((IntPtr)mcf, ref notifyData, fNotify);
            }

            /// <summary>
            /// Releases(deletes) the search results.
            /// </summary>
            /// <param name="results">The search results.</param>
            /// <returns>True on success.</returns>
            public static bool MCReleaseResults(SEARCHRESULTS results)
            {
                return Evtetix.Cvb.MantoLib.MCReleaseResults((IntPtr)results);
            }
            /// <summary>
            /// Compile-time block that keeps the wrapper as the sole owner of shared results.
            /// </summary>
            [Obsolete("using MCReleaseResults on a SharedMantoResults object is not allowed", true)]
            public static bool MCReleaseResults(SharedMantoResults results)
            {
                throw new InvalidOperationException();
            }

            /// <summary>
            /// Query a match.
            /// </summary>
            /// <param name="results">the search results</param>
            /// <param name="index">The index of the match</param>
            /// <returns>The record describing the match, or an empty record if there is none</returns>
            /// <remarks>The index must be a number between 0 and MCSearchResultsCount() - 1</remarks>
            public static TSResult MCSearchResult(SEARCHRESULTS results, int index)
            {
                // A zero pointer, for example from an index outside 0 to count - 1, returns an
                // all-zero record. That record cannot be told apart from a real match at (0,0)
                // with class 0 and confidence 0, so check the index against MCSearchResultsCount
                // first.
                IntPtr resultPtr = Evtetix.Cvb.MantoLib.MCSearchResult((IntPtr)results, index);
                if (resultPtr == IntPtr.Zero)
                    return default(TSResult);
                // Copies the native record into a managed struct. Later sorting or truncating of
                // the results does not change the copy.
                return (TSResult)Marshal.PtrToStructure(resultPtr, typeof(TSResult));
            }
            /// <summary>
            /// Query a match.
            /// </summary>
            /// <param name="results">the search results</param>
            /// <param name="index">The index of the match</param>
            /// <param name="result">A record describing the match</param>
            /// <returns>True if successfull.</returns>
            /// <remarks>The index must be a number between 0 and MCSearchResultsCount() - 1</remarks>
            public static bool MCSearchResultRef(SEARCHRESULTS results, int index, out TSResult result)
            {
                // Unlike MCSearchResult, this variant reports failure through the return value.
                return Evtetix.Cvb.MantoLib.MCSearchResultRef((IntPtr)results, index, out result);
            }

            /// <summary>
            /// Marks a search result at an index to be retracted. This can be reverted by calling MCSortResultsByConfidence()
            /// </summary>
            /// <param name="results">The search results.</param>
            /// <param name="index">The index to retract.</param>
            /// <returns>True on success.</returns>
            public static bool MCRetractSearchResult(SEARCHRESULTS results, int index)
            {
                return Evtetix.Cvb.MantoLib.MCRetractSearchResult((IntPtr)results, index);
            }

            /// <summary>
            /// Queries the number of search results.
            /// </summary>
            /// <param name="results">the search results.</param>
            /// <returns>The number of search results.</returns>
            public static int MCSearchResultsCount(SEARCHRESULTS results)
            {
                return Evtetix.Cvb.MantoLib.MCSearchResultsCount((IntPtr)results);
            }

            /// <summary>
            /// Sorts the search results using confidences. This also unretracts all retracted search results.
            /// </summary>
            /// <param name="results">The results.</param>
            /// <returns>True on success.</returns>
            public static bool MCSortResultsByConfidence(SEARCHRESULTS results)
            {
                return Evtetix.Cvb.MantoLib.MCSortResultsByConfidence((IntPtr)results);
            }

            /// <summary>
            /// Sorts the results by position.
            /// </summary>
            /// <param name="results">the results</param>
            /// <param name="x">The x component of direction vector.</param>
            /// <param name="y">The y component of direction vector.</param>
            /// <returns>True on success.</returns>
            public static bool MCSortResultsByPosition(SEARCHRESULTS results, double x, double y)
            {
                return Evtetix.Cvb.MantoLib.MCSortResultsByPosition((IntPtr)results, x, y);
            }

            /// <summary>
            /// Retain the first n search results and delete all the rest.
            /// </summary>
            /// <param name="results">The search results.</param>
            /// <param name="n">The number of search results to retain.</param>
            /// <returns>True on success.</returns>
            public static bool MCTruncateResults(SEARCHRESULTS results, int n)
            {
                return Evtetix.Cvb.MantoLib.MCTruncateResults((IntPtr)results, n);
            }

            /// <summary>
            /// Appends the first results to the second results and releases the original results passed.
            /// </summary>
            /// <param name="results1">The results that the second record will be appended to.</param>
            /// <param name="results2">The additional results.</param>
            /// <returns>True on success.</returns>
            public static bool MCAppendResults(ref SEARCHRESULTS results1, SEARCHRESULTS results2)
            {
                // The native call may replace the handle behind results1. It is written back only
                // on success, so on failure results1 keeps its original handle.
                IntPtr handle = (IntPtr)results1;
                bool success = Evtetix.Cvb.MantoLib.MCAppendResults(ref handle, (IntPtr)results2);
                if (success)
                    results1 = (SEARCHRESULTS)handle;
                return success;
            }
            /// <summary>
            /// Appends the first results to the second results and releases the original results passed.
            /// </summary>
            /// <param name="results1">The results that the second record will be appended to.</param>
            /// <param name="results2">The additional results.</param>
            /// <returns>True on success.</returns>
            public static bool MCAppendResults(ref SharedMantoResults results1, SEARCHRESULTS results2)
            {
                // A new SharedMantoResults is created around the returned handle on success. The
                // old wrapper object is no longer referenced by results1.
                IntPtr handle = (IntPtr)results1;
                bool success = Evtetix.Cvb.MantoLib.MCAppendResults(ref handle, (IntPtr)results2);
                if (success)
                    results1 = new SharedMantoResults(handle);
                return success;
            }

            /// <summary>
            /// This function Separates the matches at same positions.
            /// </summary>
            /// <param name="results">The results containing the matches.</param>
            /// <param name="separation">The separation level ( 0 is optimal )</param>
            /// <returns>True on success.</returns>
            /// <remarks>
            /// When searching the same image regions multiple times using different control words, one
            /// should use this function prior to MCSortResultsByPosition(). For separation 0, the best
            /// scoring symbol found by the different searches is adopted at positions where several classes 
            /// match within the desired maximum distance. 
            /// For normal fonts, the optimum distance is 0! 
            /// </remarks>
            public static bool MCSeparateResults(SEARCHRESULTS results, int separation)
            {
                return Evtetix.Cvb.MantoLib.MCSeparateResults((IntPtr)results, separation);
            }
        }
        #endregion

        #region Manto.Teach - Teach Commands
        public static class Teach
        {
            // TEACHING COMMANDS
            /// <summary>
            /// Creates a memory based image list.
            /// </summary>
            /// <param name="width">The width of the images to create.</param>
            /// <param name="height">The height of the images to create.</param>
            /// <param name="x">The search start position x.</param>
            /// <param name="y">The search start position y.</param>
            /// <param name="dimension">The feature vector dimension.</param>
            /// <param name="maxDAlpha">The maximum rotation.</param>
            /// <param name="maxDX">The maximum x displacement.</param>
            /// <param name="maxDY">The maximum y displacement.</param>
            /// <param name="sil">The generated image list.</param>
            /// <returns>True if no error occurs, False otherwise.</returns>
            /// <remarks>
            /// For learning classifiers of dimension rectangular or n / c, the x, y describes an offset relative to the top left corner of the smallest rectangle containing the object<br></br>
            /// For learning classifiers of dimension distance profile, x and y describe an starting point for the distance computation relative to the top left corner of the image). <br></br>
            /// In this case x and y can be negative or bigger than the image dimension. For example if cdis_up_pr is learned, the x coordinate should be zero and y should be negative.<br></br>
            /// Note that for learning this special classifiers (dimension>=8) the width and height of the specified learn images must be equal.<br></br>
            /// For example all learn images must be (200,200) but original (16,32) are also allowed by the MCF file.
            /// </remarks>
            public static bool CreateImageList(int width, int height, int x, int y, int dimension,
                                        int maxDAlpha, int maxDX, int maxDY,
                                        out SIL sil)
            {
                // The SIL is assigned even on failure.
                IntPtr handle = IntPtr.Zero;
                bool success = Evtetix.Cvb.MantoLib.CreateImageList(width, height, x, y, dimension, maxDAlpha, maxDX, maxDY, out handle);
                sil = (SIL)handle;
                return success;
            }
            /// <summary>
            /// Creates a memory based image list.
            /// </summary>
            /// <param name="width">The width of the images to create.</param>
            /// <param name="height">The height of the images to create.</param>
            /// <param name="x">The search start position x.</param>
            /// <param name="y">The search start position y.</param>
            /// <param name="dimension">The feature vector dimension.</param>
            /// <param name="maxDAlpha">The maximum rotation.</param>
            /// <param name="maxDX">The maximum x displacement.</param>
            /// <param name="maxDY">The maximum y displacement.</param>
            /// <param name="sil">The generated shared image list, null on failure.</param>
            /// <returns>True if no error occurs, False otherwise.</returns>
            /// <remarks>
            /// For learning classifiers of dimension rectangular or n / c, the x, y describes an offset relative to the top left corner of the smallest rectangle containing the object.<br></br>
            /// For learning classifiers of dimension distance profile, x and y describe an starting point for the distance computation relative to the top left corner of the image). <br></br>
            /// In this case x and y can be negative or bigger than the image dimension. For example if cdis_up_pr is learned, the x coordinate should be zero and y should be negative.<br></br>
            /// Note that for learning this special classifiers (dimension>=8) the width and height of the specified learn images must be equal.<br></br>
            /// For example all learn images must be (200,200) but original (16,32) are also allowed by the MCF file.
            /// </remarks>
            public static bool CreateImageList(int width, int height, int x, int y, int dimension,
                                        int maxDAlpha, int maxDX, int maxDY,
                                        out SharedSIL sil)
            {
                IntPtr handle = IntPtr.Zero;
                bool success = Evtetix.Cvb.MantoLib.CreateImageList(width, height, x, y, dimension, maxDAlpha, maxDX, maxDY, out handle);
                // Null on failure, a wrapper on success.
                if (success)
                    sil = new SharedSIL(handle, false);
                else
                    sil = null;
                return success;
            }

            /// <summary>
            /// Increment the reference counter of an image list.
            /// </summary>
            /// <param name="sil">The image list.</param>
            public static void ShareImageList(SIL sil)
            {
                Evtetix.Cvb.MantoLib.ShareImageList((IntPtr)sil);
            }
            /// <summary>
            /// Compile-time block that keeps reference counting inside SharedSIL.
            /// </summary>
            [Obsolete("using ShareSIL on a SharedSIL object is not allowed", true)]
            public static void ShareImageList(SharedSIL sil)
            {
                throw new InvalidOperationException();
            }

            /// <summary>
            /// Decrement the reference counter and free all resources associated with the
            /// image list if the reference count reaches zero. Note that all shared images are
            /// revoked called with this function.
            /// </summary>
            /// <param name="sil">The image list to release.</param>
            public static void ReleaseImageList(SIL sil)
            {
                // Images previously obtained from this list may become invalid once the count
                // reaches zero.
                Evtetix.Cvb.MantoLib.ReleaseImageList((IntPtr)sil);
            }
            /// <summary>
            /// Compile-time block, as for ShareImageList.
            /// </summary>
            [Obsolete("using ReleaseSIL on a SharedSIL object is not allowed", true)]
            public static void ReleaseImageList(SharedSIL sil)
            {
                throw new InvalidOperationException();
            }

            /// <summary>
            /// Load an image list from file.
            /// </summary>
            /// <param name="filename">The file to load the image list from.</param>
            /// <param name="sil">The image list to store the loaded file.</param>
            /// <returns>True if no error occurs, False otherwise.</returns>
            public static bool LoadImageList(String filename, out SIL sil)
            {
                IntPtr handle = IntPtr.Zero;
                // sil is assigned regardless of success.
                bool success = Evtetix.Cvb.MantoLib.LoadImageList(filename, out handle);
                sil = (SIL)handle;
                return success;
            }
            /// <summary>
            /// Load an image list from file.
            /// </summary>
            /// <param name="filename">The file to load the image list from.</param>
            /// <param name="sil">The shared image list to store the loaded file, null on failure.</param>
            /// <returns>True if no error occurs, False otherwise.</returns>
            public static bool LoadImageList(String filename, out SharedSIL sil)
            {
                IntPtr handle = IntPtr.Zero;
                bool success = Evtetix.Cvb.MantoLib.LoadImageList(filename, out handle);
                // Null on failure.
                if (success)
                    sil = new SharedSIL(handle, false);
                else
                    sil = null;
                return success;
            }

            /// <summary>
            /// Save an image list to file.
            /// </summary>
            /// <param name="filename">The file to store the image list in.</param>
            /// <param name="sil">The image list to store.</param>
            /// <returns>True if no error occurs, False otherwise.</returns>
            public static bool StoreImageList(String filename, SIL sil)
            {
                return Evtetix.Cvb.MantoLib.StoreImageList(filename, (IntPtr)sil);
            }

            /// <summary>
            /// Merge two image lists.
            /// </summary>
            /// <param name="sil1">The target image list to merge images into.</param>
            /// <param name="sil2">The image list to retrieve images from.</param>
            /// <returns>True if no error occurs, False otherwise.</returns>
            /// <remarks>All images from input image list will be appended to teach image list.</remarks>
            public static bool MergeImageLists(SIL sil1, SIL sil2)
            {
                return Evtetix.Cvb.MantoLib.MergeImageLists((IntPtr)sil1, (IntPtr)sil2);
            }

            /// <summary>
            /// Add an image (sample) to the image list.
            /// </summary>
            /// <param name="sil">The image list to sample the image to.</param>
            /// <param name="img">The image to sample from.</param>
            /// <param name="x">The left corner of the ROI inside img.</param>
            /// <param name="y">The top corner of the ROI inside img.</param>
            /// <param name="classID">The class the sampled image is log as.</param>
            /// <returns>True if no error occurs, False otherwise.</returns>
            public static bool AddImageListItem(SIL sil, Image.IMG img, int x, int y, String classID)
            {
                return Evtetix.Cvb.MantoLib.AddImageListItem((IntPtr)sil, (IntPtr)img, x, y, classID);
            }

            /// <summary>
            /// Remove a sample from the image list.
            /// </summary>
            /// <param name="sil">The target image list to remove the sample from.</param>
            /// <param name="classID">The class the sampled image to be removed is log as.</param>
            /// <param name="itemIndex">The index of the sample inside classID.</param>
            /// <returns>True if no error occurs, False otherwise.</returns>
            public static bool DeleteImageListItem(SIL sil, String classID, int itemIndex)
            {
                return Evtetix.Cvb.MantoLib.DeleteImageListItem((IntPtr)sil, classID, itemIndex);
            }

            /// <summary>
            /// Remove all samples of a class from an image list.
            /// </summary>
            /// <param name="sil">The target image list to remove the sample from.</param>
            /// <param name="classID">The class to be removed.</param>
            /// <returns>True if no error occurs, False otherwise.</returns>
            public static bool DeleteImageListClass(SIL sil, String classID)
            {
                return Evtetix.Cvb.MantoLib.DeleteImageListClass((IntPtr)sil, classID);
            }

            /// <summary>
            /// Changes the class ID of an item of an image list.
            /// </summary>
            /// <param name="sil">The target image list to chage the sample's class ID of.</param>
            /// <param name="classID">The class .</param>
            /// <param name="itemIndex">Index of the item.</param>
            /// <param name="newClassID">The new class ID.</param>
            /// <returns>True if no error occurs, False otherwise.</returns>
            /// <remarks>The sample must be inside image listclassID</remarks>
            public static bool ChangeImageListItemClassID(SIL sil,
                                    String classID,
                                    int itemIndex,
                                    String newClassID)
            {
                return Evtetix.Cvb.MantoLib.ChangeImageListItemClassID((IntPtr)sil, classID, itemIndex, newClassID);
            }
            /// <summary>
            /// Changes the class ID of all items of a class in an image list.
            /// </summary>
            /// <param name="sil">The target image list.</param>
            /// <param name="classID">The class ID to set to newClassID.</param>
            /// <param name="newClassID">The new class ID.</param>
            /// <returns>True if no error occurs, False otherwise.</returns>
            public static bool ChangeImageListClassID(SIL sil,
                                    String classID,
                                    String newClassID)
            {
                return Evtetix.Cvb.MantoLib.ChangeImageListClassID((IntPtr)sil, classID, newClassID);
            }

            /// <summary>
            /// Query the dimensions of the ROI of the image list.
            /// </summary>
            /// <param name="sil">The image list to be queried.</param>
            /// <param name="width">The width of the images inside the image list.</param>
            /// <param name="height">The height of the image list.</param>
            /// <param name="x">The x coordinate of the ROI.</param>
            /// <param name="y">The y coordinate of the ROI.</param>
            /// <param name="dimension">The ROI dimension.</param>
            public static void GetImageListDimensions(SIL sil,
                                    out int width, out int height, out int x, out int y, out int dimension)
            {
                Evtetix.Cvb.MantoLib.GetImageListDimensions((IntPtr)sil, out width, out height, out x, out y, out dimension);
            }

            /// <summary>
            /// Query the displacement settings of the classification.
            /// </summary>
            /// <param name="sil">The image list.</param>
            /// <param name="maxDX">The maximum x displacement.</param>
            /// <param name="maxDY">The maximum y displacement.</param>
            /// <param name="maxDAlpha">The maximum rotation.</param>
            public static void GetImageListDisplacements(SIL sil, out int maxDX, out int maxDY, out int maxDAlpha)
            {
                Evtetix.Cvb.MantoLib.GetImageListDisplacements((IntPtr)sil, out maxDX, out maxDY, out maxDAlpha);
            }
            
            /// <summary>
            /// Query the symmetrie settings of the classification.
            /// </summary>
            /// <param name="sil">The imagelist</param>
            /// <param name="id">TRUE, if identity operation should be used.</param>
            /// <param name="mirrorX">TRUE, if image mirroring in x axis should be used.</param>
            /// <param name="mirrorY">TRUE, if image mirroring in y axis should be used.</param>
            /// <param name="mirrorXY">TRUE, if diagonal flipping should be used.</param>
            public static void GetImageListSymmetries(SIL sil, out bool id, out bool mirrorX, out bool mirrorY, out bool mirrorXY)
            {
                Evtetix.Cvb.MantoLib.GetImageListSymmetries((IntPtr)sil, out id, out mirrorX, out mirrorY, out mirrorXY);
            }

            /// <summary>
            /// Assign symmetries to an image list.
            /// </summary>
            /// <param name="sil">The image list.</param>
            /// <param name="id">TRUE, if identity operation should be used.</param>
            /// <param name="mirrorX">TRUE, if image mirroring in x axis should be used.</param>
            /// <param name="mirrorY">TRUE, if image mirroring in y axis should be used.</param>
            /// <param name="mirrorXY">TRUE, if diagonal flipping should be used.</param>
            /// <returns>True if no errors occured, False otherwise.</returns>
            public static bool SetImageListSymmetries(SIL sil, bool id, bool mirrorX, bool mirrorY, bool mirrorXY)
            {
                return Evtetix.Cvb.MantoLib.SetImageListSymmetries((IntPtr)sil, id, mirrorX, mirrorY, mirrorXY);
            }

            /// <summary>
            /// Query the number of learning images for a class.
            /// </summary>
            /// <param name="sil">The image list.</param>
            /// <param name="classID">The class ID the images belong to.</param>
            /// <returns>The number of images.</returns>
            public static int GetImageListNumSamples(SIL sil, String classID)
            {
                return Evtetix.Cvb.MantoLib.GetImageListNumSamples((IntPtr)sil, classID);
            }

            /// <summary>
            /// Query the number of learning images for a class.
            /// </summary>
            /// <param name="sil">The image list.</param>
            /// <param name="classIndex">The index of classID the images belong to.</param>
            /// <returns>The number of images.</returns>
            public static int GetImageListNumSamplesX(SIL sil, int classIndex)
            {
                return Evtetix.Cvb.MantoLib.GetImageListNumSamplesX((IntPtr)sil, classIndex);
            }

            /// <summary>
            /// Query the number of classes inside an image list.
            /// </summary>
            /// <param name="sil">The image list.</param>
            /// <returns>The number of classes.</returns>
            public static int GetImageListNumClasses(SIL sil)
            {
                return Evtetix.Cvb.MantoLib.GetImageListNumClasses((IntPtr)sil);
            }

            /// <summary>
            /// Query an image.
            /// </summary>
            /// <param name="sil">The image list.</param>
            /// <param name="classID">The class to get the item of.</param>
            /// <param name="index">The index of classID to get.</param>
            /// <returns>The image.</returns>
            public static Image.IMG GetImageListItem(SIL sil, String classID, int index)
            {
                // Returns the native handle wrapped without a reference-count change. Its lifetime
                // is tied to the image list.
                return (Image.IMG)Evtetix.Cvb.MantoLib.GetImageListItem((IntPtr)sil, classID, index);
            }
            /// <summary>
            /// Query an image.
            /// </summary>
            /// <param name="sil">The image list.</param>
            /// <param name="classID">The class to get the item of.</param>
            /// <param name="index">The index of classID to get.</param>
            /// <returns>The image.</returns>
            public static SharedImg GetImageListItemShared(SIL sil, String classID, int index)
            {
                // Uses the one-argument SharedImg constructor, unlike the overloads that pass
                // false.
                return new SharedImg(Evtetix.Cvb.MantoLib.GetImageListItem((IntPtr)sil, classID, index));
            }

            /// <summary>
            /// Query an image.
            /// </summary>
            /// <param name="sil">The image list.</param>
            /// <param name="classIndex">The index of the class to get the item of.</param>
            /// <param name="index">The index of the item.</param>
            /// <returns>The image.</returns>
            public static Image.IMG GetImageListItemX(SIL sil, int classIndex, int index)
            {
                return (Image.IMG)Evtetix.Cvb.MantoLib.GetImageListItemX((IntPtr)sil, classIndex, index);
            }
            /// <summary>
            /// Query an image.
            /// </summary>
            /// <param name="sil">The image list.</param>
            /// <param name="classIndex">The index of the class to get the item of.</param>
            /// <param name="index">The index of the item.</param>
            /// <returns>The image.</returns>
            public static SharedImg GetImageListItemXShared(SIL sil, int classIndex, int index)
            {
                return new SharedImg(Evtetix.Cvb.MantoLib.GetImageListItemX((IntPtr)sil, classIndex, index));
            }

            /// <summary>
            /// Query the index number to a class.
            /// </summary>
            /// <param name="sil">The image list.</param>
            /// <param name="classID">The class to convert.</param>
            /// <returns>The index of the class.</returns>
            public static int ImageListClassIDToClassIndex(SIL sil, String classID)
            {
                return Evtetix.Cvb.MantoLib.ImageListClassIDToClassIndex((IntPtr)sil, classID);
            }

            /// <summary>
            /// Query the ID of a class.
            /// </summary>
            /// <param name="sil">The image list.</param>
            /// <param name="classIndex">The index of the class.</param>
            /// <returns>The class ID.</returns>
            public static unsafe String ImageListClassIndexToClassID(SIL sil, int classIndex)
            {
                // Same pointer-to-string copy of a native null-terminated ANSI string.
                sbyte* classID = (sbyte*)Evtetix.Cvb.MantoLib.ImageListClassIndexToClassID((IntPtr)sil, classIndex).ToPointer();
                return new String(classID);
            }

            /// <summary>
            /// Set the samples per image.
            /// </summary>
            /// <param name="sil">The image list.</param>
            /// <param name="samplesPerImage">The samples per image count.</param>
            /// <seealso cref="GetImageListSamplesPerImage"/>
            public static void SetImageListSamplesPerImage(SIL sil, int samplesPerImage)
            {
                Evtetix.Cvb.MantoLib.SetImageListSamplesPerImage((IntPtr)sil, samplesPerImage);
            }

            /// <summary>
            /// Retrieve the samples per image.
            /// </summary>
            /// <param name="sil">The image list.</param>
            /// <returns>The samples per image</returns>
            public static int GetImageListSamplesPerImage(SIL sil)
            {
                return Evtetix.Cvb.MantoLib.GetImageListSamplesPerImage((IntPtr)sil);
            }

            /// <summary>
            /// Assign displacement settings to an image list.
            /// </summary>
            /// <param name="sil">The image list.</param>
            /// <param name="dAlpha">The maximum degree of rotation enumeration.</param>
            /// <seealso cref="GetImageListDAlpha"/>
            public static void SetImageListDAlpha(SIL sil, int dAlpha)
            {
                Evtetix.Cvb.MantoLib.SetImageListDAlpha((IntPtr)sil, dAlpha);
            }

            /// <summary>
            /// Retrieve displacement settings from an image list.
            /// </summary>
            /// <param name="sil">The image list.</param>
            /// <returns>The degree of rotation enumeration.</returns>
            public static int GetImageListDAlpha(SIL sil)
            {
                return Evtetix.Cvb.MantoLib.GetImageListDAlpha((IntPtr)sil);
            }

            /// <summary>
            /// Assign displacement settings to an image list.
            /// </summary>
            /// <param name="sil">The image list.</param>
            /// <param name="dX">The maximum degree of x axis shifting.</param>
            /// <seealso cref="GetImageListDX"/>
            public static void SetImageListDX(SIL sil, int dX)
            {
                Evtetix.Cvb.MantoLib.SetImageListDX((IntPtr)sil, dX);
            }

            /// <summary>
            /// Retrieve displacement settings from an image list.
            /// </summary>
            /// <param name="sil">The image list.</param>
            /// <returns>The degree of x axis shifting.</returns>
            public static int GetImageListDX(SIL sil)
            {
                return Evtetix.Cvb.MantoLib.GetImageListDX((IntPtr)sil);
            }

            /// <summary>
            /// Assign displacement settings to an image list.
            /// </summary>
            /// <param name="sil">The image list.</param>
            /// <param name="dY">The maximum degree of y axis shifting.</param>
            /// <seealso cref="GetImageListDY"/>
            public static void SetImageListDY(SIL sil, int dY)
            {
                Evtetix.Cvb.MantoLib.SetImageListDY((IntPtr)sil, dY);
            }

            /// <summary>
            /// Retrieve displacement settings from an image list.
            /// </summary>
            /// <param name="sil">The image list.</param>
            /// <returns>The degree y axis shifting.</returns>
            public static int GetImageListDY(SIL sil)
            {
                return Evtetix.Cvb.MantoLib.GetImageListDY((IntPtr)sil);
            }

            /// <summary>
            /// Query the maximum sample rectangle of an imagelist.
            /// </summary>
            /// <param name="sil">The image list.</param>
            /// <param name="img">The destination image that the rectangle applies to.</param>
            /// <param name="msl">The left coordinate of the maximum sample rectangle.</param>
            /// <param name="mst">The top coordinate of the maximum sample rectangle.</param>
            /// <param name="msr">The right coordinate of the maximum sample rectangle.</param>
            /// <param name="msb">The bottom coordinate of the maximum sample rectangle.</param>
            /// <returns>True if no errors occured, False otherwise.</returns>
            public static bool GetImageListMaxSampleRect(SIL sil, Image.IMG img, out int msl, out int mst, out int msr, out int msb)
            {
                return Evtetix.Cvb.MantoLib.GetImageListMaxSampleRect((IntPtr)sil, (IntPtr)img, out msl, out mst, out msr, out msb);
            }

            /// <summary>
            /// Assigns a name to an image list.
            /// </summary>
            /// <param name="sil">The image list.</param>
            /// <param name="name">The name string.</param>
            public static void SetImageListName(SIL sil, String name)
            {
                Evtetix.Cvb.MantoLib.SetImageListName((IntPtr)sil, name);
            }

            /// <summary>
            /// Calls the callback for every image contained in the image list.
            /// </summary>
            /// <param name="sil">The image list.</param>
            /// <param name="classID">The class id to call the onImage event on. If nil, this event is called on every class.</param>
            /// <param name="onImage">The OnImage callback.</param>
            /// <param name="pOnImageData">The data record being passed to the OnImage callback if called.</param>
            /// <returns>Number of TOnImageData if processing, maxint if processing was aborted.</returns>
            public static Int32 ImageListEnumerate(SIL sil, String classID, TOnImageEvent onImage, IntPtr pOnImageData)
            {
                // The delegate is only used during this call, so it needs to stay alive only until
                // the call returns.
                return Evtetix.Cvb.MantoLib.ImageListEnumerate((IntPtr)sil, classID, onImage, pOnImageData);
            }

            /// <summary>
            /// Enumerates an image list.
            /// </summary>
            /// <param name="sil">The image list.</param>
            /// <param name="classID">The class id to call the onImage event on. If nil, this event is called on every class.</param>
            /// <param name="sampleIndex">The sample index to call the onImage event on.</param>
            /// <param name="onImage">The OnImage callback.</param>
            /// <param name="pOnImageData">The data record being passed to the OnImage callback if called.</param>
            /// <returns>Number of TOnImageData if processing, maxint if processing was aborted.</returns>
            public static Int32 ImageListEnumerateSample(SIL sil, 
                                String classID, int sampleIndex, 
                                TOnImageEvent onImage, IntPtr pOnImageData)
            {
                return Evtetix.Cvb.MantoLib.ImageListEnumerateSample((IntPtr)sil, classID, sampleIndex, onImage, pOnImageData);
            }

            /// <summary>
            /// Partition an imagelist into two new image lists by random selection of images.
            /// </summary>
            /// <param name="sil">The imagelist to partition.</param>
            /// <param name="maxSamples1">The number of the first kind of image.</param>
            /// <param name="maxSamples2">The number of the second kind of image.</param>
            /// <param name="sil1">The generated first image list.</param>
            /// <param name="sil2">The generated second image list.</param>
            /// <returns>The quality factor comparing the sizes of the two image lists.</returns>
            /// <remarks>
            /// This function splits the given imagelist into two new ones by random selection of the images, where maxSamples1 images belong to the 
            /// first and maxSamples2 images to the second imagelist. This function is useful to construct learning and test data for classifiers. 
            /// If maxSamples1 or maxSamples2 is given -1, the number of images is computed using the splitting of the whole imagelist according to
            /// the ratio of maxSamples1 and maxSamples2. After learning a classifier with the first image list, the second is used to test the classifier.
            /// </remarks>
            public static Int32 ImageListSplit(SIL sil, int maxSamples1, int maxSamples2, out SIL sil1, out SIL sil2)
            {
                IntPtr handle1 = IntPtr.Zero;
                IntPtr handle2 = IntPtr.Zero;
                // Both handles are assigned even if only one list or neither was created.
                int quality = Evtetix.Cvb.MantoLib.ImageListSplit((IntPtr)sil, maxSamples1, maxSamples2, out handle1, out handle2);
                sil1 = (SIL)handle1;
                sil2 = (SIL)handle2;
                return quality;
            }
            /// <summary>
            /// Partition an imagelist into two new image lists by random selection of images.
            /// </summary>
            /// <param name="sil">The imagelist to partition.</param>
            /// <param name="maxSamples1">The number of the first kind of image.</param>
            /// <param name="maxSamples2">The number of the second kind of image.</param>
            /// <param name="sil1">The generated first image list, null if none was created.</param>
            /// <param name="sil2">The generated second image list, null if none was created.</param>
            /// <returns>The quality factor comparing the sizes of the two image lists.</returns>
            /// <remarks>
            /// This function splits the given imagelist into two new ones by random selection of the images, where maxSamples1 images belong to the 
            /// first and maxSamples2 images to the second imagelist. This function is useful to construct learning and test data for classifiers. 
            /// If maxSamples1 or maxSamples2 is given -1, the number of images is computed using the splitting of the whole imagelist according to
            /// the ratio of maxSamples1 and maxSamples2. After learning a classifier with the first image list, the second is used to test the classifier.
            /// </remarks>
            public static Int32 ImageListSplit(SIL sil, int maxSamples1, int maxSamples2, out SharedSIL sil1, out SharedSIL sil2)
            {
                IntPtr handle1 = IntPtr.Zero;
                IntPtr handle2 = IntPtr.Zero;
                int quality = Evtetix.Cvb.MantoLib.ImageListSplit((IntPtr)sil, maxSamples1, maxSamples2, out handle1, out handle2);
                // Each list is wrapped independently, so one can be null while the other is set.
                sil1 = sil2 = null;
                if (handle1 != IntPtr.Zero)
                    sil1 = new SharedSIL(handle1, false);
                if (handle2 != IntPtr.Zero)
                    sil2 = new SharedSIL(handle2, false);
                return quality;
            }

            /// <summary>
            /// Assign a mask to an image list.
            /// </summary>
            /// <param name="sil">The image list</param>
            /// <param name="maskImage">The mask.</param>
            /// <returns>True if no errors occured, False otherwise.</returns>
            /// <remarks>This function is only valid for classifiers using the MRect-dimension (imManto3 and up).</remarks>
            public static bool SetImageListMask(SIL sil, Image.IMG maskImage)
            {
                return Evtetix.Cvb.MantoLib.SetImageListMask((IntPtr)sil, (IntPtr)maskImage);
            }

            /// <summary>
            /// Query the mask of an image list.
            /// </summary>
            /// <param name="sil">The image list.</param>
            /// <returns>The mask</returns>
            /// <remarks>This function is only valid for classifiers using the MRect-dimension (imManto3 and up).</remarks>
            public static Image.IMG GetImageListMask(SIL sil)
            {
                return (Image.IMG)Evtetix.Cvb.MantoLib.GetImageListMask((IntPtr)sil);
            }
            /// <summary>
            /// Query the mask of an image list.
            /// </summary>
            /// <param name="sil">The image list.</param>
            /// <returns>The mask</returns>
            /// <remarks>This function is only valid for classifiers using the MRect-dimension (imManto3 and up).</remarks>
            public static SharedImg GetImageListMaskShared(SIL sil)
            {
                // Wraps the returned mask with the false flag, unlike GetImageListItemShared.
                return new SharedImg(Evtetix.Cvb.MantoLib.GetImageListMask((IntPtr)sil), false);
            }

            /// <summary>
            /// Applies the color transform defined within the manto color classifier to an RGB image and creates a black and white image.
            /// </summary>
            /// <param name="inImg">The image to be color transformed.</param>
            /// <param name="outImg">The generated black and white image.</param>
            /// <returns>True if no errors occured, False otherwise.</returns>
            public static bool MantoColourTransform(Image.IMG inImg, out Image.IMG outImg)
            {
                IntPtr handle = IntPtr.Zero;
                // outImg is assigned even on failure.
                bool success = Evtetix.Cvb.MantoLib.MantoColourTransform((IntPtr)inImg, out handle);
                outImg = (Image.IMG)handle;
                return success;
            }
            /// <summary>
            /// Applies the color transform defined within the manto color classifier to an RGB image and creates a black and white image.
            /// </summary>
            /// <param name="inImg">The image to be color transformed.</param>
            /// <param name="outImg">The generated black and white image, null on failure.</param>
            /// <returns>True if no errors occured, False otherwise.</returns>
            public static bool MantoColourTransform(Image.IMG inImg, out SharedImg outImg)
            {
                IntPtr handle = IntPtr.Zero;
                bool success = Evtetix.Cvb.MantoLib.MantoColourTransform((IntPtr)inImg, out handle);
                // Null on failure.
                if (success)
                    outImg = new SharedImg(handle, false);
                else
                    outImg = null;
                return success;
            }

            /// <summary>
            /// Query the class to be excluded from the corresponding constraint.
            /// </summary>
            /// <param name="sil">The image list.</param>
            /// <returns>The class to be excluded.</returns>
            /// <remarks>
            /// This function retrieves the class to be excluded from the search for mutually agreeing classes. This class may be
            /// added internally to the constraint class according to the maximum error proportion.
            /// See also "SetMCExcludedClass".
            /// </remarks>
            public static unsafe String GetImageListExcludedClass(SIL sil)
            {
                // Same pointer-to-string copy of a native null-terminated ANSI string.
                sbyte* classID = (sbyte*)Evtetix.Cvb.MantoLib.GetImageListExcludedClass((IntPtr)sil).ToPointer();
                return new String(classID);
            }

            /// <summary>
            /// Assigns the class to be excluded to an image list.
            /// </summary>
            /// <param name="sil">The image list.</param>
            /// <param name="classID">The class to be excluded.</param>
            /// <remarks>
            /// This function sets the class to be excluded from the search for mutually agreeing classes.
            /// This should be called before starting a learning process.
            /// </remarks>
            public static void SetImageListExcludedClass(SIL sil, String classID)
            {
                Evtetix.Cvb.MantoLib.SetImageListExcludedClass((IntPtr)sil, classID);
            }

            /// <summary>
            /// Assigns enumeration settings for an image list.
            /// </summary>
            /// <param name="sil">The image list.</param>
            /// <param name="shiftX">The x axis shifting enumeration.</param>
            /// <param name="shiftY">The y axis shifting enumeration.</param>
            /// <param name="rotation">The rotation enumeration.</param>
            /// <remarks>
            /// Calling this function increases the number of training samples for each original sample in the image list due to
            /// the defined image creation operations.
            /// </remarks>
            public static void SetImageListEnumeration(SIL sil, int shiftX, int shiftY, int rotation)
            {
                Evtetix.Cvb.MantoLib.SetImageListEnumeration((IntPtr)sil, shiftX, shiftY, rotation);
            }

            /// <summary>
            /// Query the enumeration settings of an image list.
            /// </summary>
            /// <param name="sil">The image list.</param>
            /// <param name="nShiftX">The x axis shifting enumeration.</param>
            /// <param name="nShiftY">The y axis shifting enumeration.</param>
            /// <param name="nRotation">The rotation enumeration.</param>
            public static void GetImageListEnumeration(SIL sil, out int nShiftX, out int nShiftY, out int nRotation)
            {
                Evtetix.Cvb.MantoLib.GetImageListEnumeration((IntPtr)sil, out nShiftX, out nShiftY, out nRotation);
            }

            /// <summary>
            /// Create an classifier file from a list of images invoking the counter-example-in-place-technique (CEPT).
            /// </summary>
            /// <param name="sil">The learning images.</param>
            /// <param name="img">The image that will be searched for counter examples</param>
            /// <param name="left">The search left coodinate in the search image</param>
            /// <param name="top">The search top coodinate in the search image</param>
            /// <param name="right">The search right coodinate in the search image</param>
            /// <param name="bottom">The search bottom coodinate in the search image</param>
            /// <param name="mantoControlWord">A string defining the manto control word to be used.
            /// If the string doesn't contain a '%' character, the control word is practically defining
            /// the char range for the resulting classifier. In this case the size specified in the SIL is used.
            /// If the size contains a '%', the string defines the control pixel positions to use for learning.
            /// Digits at the right position of the control word designate the vicinity to produce additional learning samples.</param>
            /// <param name="boundary">Constant that describes how the decision boundary should be
            /// learned for this classifier. Will usually be set to TDB_Soft.</param>
            /// <param name="fNotifyLearn">For learning notification. If this function returns 0, the learning process is interrupted 
            /// and False is returned. fNotifyLearn may be nil, the learning is not interrupted then.
            /// The value pPrivate is stored into the notifyDataLearn record so that the client gets a chance of interrupting the learning.
            /// </param>
            /// <param name="notifyDataLearn">The record that is used for learning notification. The progress of the learning must be set into this record using the functions TMantoNotify defined below. See TMantoNotifyRec type.
            /// </param>
            /// <param name="notifyTrial">For trial notification. If this function returns FALSE, the learning process is interrupted
            /// and FALSE is returned. fNotifyTrial may be nil, the learning is not interrupted then.
            /// The value pPrivate is stored into the notifyDataTrial record so that the client gets a chance of interrupting the learning.</param>
            /// <param name="notifyDataTrial">The record that is used for trial notification. The progress of the learning must be set into this record using the functions TLrnFPNotify defined below. See TLrnFPNotifyRec type.</param>
            /// <param name="fNotifySearch">fNotifySearch and NotifySearchData notify about the progress in the search of counter-examples and can be obtained via the function TMantoNotify also defined below.</param>
            /// <param name="searchThreshold">The search for counter-examples uses the parameters threshold, granularity and vote given in the rightmost of these parameters.</param>
            /// <param name="mcf">This MCF is learned with nCEPT trials.</param>
            /// <remarks>
            /// This function allows for the integrated learning and testing of classifiers being searched in images,
            /// thus allowing for giving immediate response onto wrong classifications in test and search images during learning (CEPT).
            /// In contrast to the conventional setting where the test has to be done by a classifier that is obtained from the given sample list and which has already
            /// learned the list, classifiers which contain several samples can be tested with CEPT. The CEPT algorithm uses new images created during the learning in
            /// the form of counter-examples, thus producing a higher robustness in the classification process.
            /// The counter-examples will be the best examples for the next trials in iterative learning on a (possibly extended) learning sample list. There the classifier
            /// contains information about new features that make discrimination of character and non-character iconic units in search images more robust. Starting with the
            /// second trial, the user may, therefore, set the given learning sample list idle and, e.g., restrict learning to images being previously automatically created by
            /// CEPT. Bootstrapping the new classifier file with an original MCF being potentially contained in the original SIL would then mean unification of the original
            /// classifier information contained in SIL including the features of the new list being created by CEPT.
            /// Note that the original data sets are not changed inside CEPT.
            /// The classifier which is the result of the CEPT learning is put into the MCF that is specified by mcf.
            /// </remarks>
            public static bool MCFindCounterExamples(SIL sil, Image.IMG img, int left, int top, int right, int bottom,
                                    int nCEPT,
                                    String mantoControlWord,
                                    TDecisionBoundary boundary,
                                    TMantoNotify fNotifyLearn,
                                    ref TMantoNotifyRec notifyDataLearn,
                                    TLrnFPNotify notifyTrial,
                                    ref TLrnFPNotifyRec notifyDataTrial,
                                    TMantoNotify fNotifySearch,
                                    ref TMantoNotifyRec notifySearchData,
                                    double searchThreshold,
                                    int searchGranularity,
                                    bool searchVote,
                                    bool searchPointSense,
                                    int searchSeparation,
                                    out MCF mcf)
            {
                // The three notify records are passed by ref so that native code can write
                // progress into the caller's copies. The delegates must stay alive for the whole
                // call. mcf is assigned even on failure.
                IntPtr handle = IntPtr.Zero;
                bool success = Evtetix.Cvb.MantoLib.MCFindCounterExamples((IntPtr)sil, (IntPtr)img, left, top, right, bottom,
                                    nCEPT, mantoControlWord, (int)boundary,
                                    fNotifyLearn, ref notifyDataLearn,
                                    notifyTrial, ref notifyDataTrial,
                                    fNotifySearch, ref notifySearchData,
                                    searchThreshold, searchGranularity, searchVote, searchPointSense, searchSeparation,
                                    out handle);
                mcf = (MCF)handle;
                return success;
            }
            /// <summary>
            /// Same as the overload above, but mcf is null when learning fails.
            /// </summary>
            public static bool MCFindCounterExamples(SIL sil, Image.IMG img, int left, int top, int right, int bottom,
                                    int nCEPT,
                                    String mantoControlWord,
                                    TDecisionBoundary boundary,
                                    TMantoNotify fNotifyLearn,
                                    ref TMantoNotifyRec notifyDataLearn,
                                    TLrnFPNotify notifyTrial,
                                    ref TLrnFPNotifyRec notifyDataTrial,
                                    TMantoNotify fNotifySearch,
                                    ref TMantoNotifyRec notifySearchData,
                                    double searchThreshold,
                                    int searchGranularity,
                                    bool searchVote,
                                    bool searchPointSense,
                                    int searchSeparation,
                                    out SharedMCF mcf)
            {
                IntPtr handle = IntPtr.Zero;
                bool success = Evtetix.Cvb.MantoLib.MCFindCounterExamples((IntPtr)sil, (IntPtr)img, left, top, right, bottom,
                                    nCEPT, mantoControlWord, (int)boundary,
                                    fNotifyLearn, ref notifyDataLearn,
                                    notifyTrial, ref notifyDataTrial,
                                    fNotifySearch, ref notifySearchData,
                                    searchThreshold, searchGranularity, searchVote, searchPointSense, searchSeparation,
                                    out handle);
                if (success)
                    mcf = new SharedMCF(handle, false);
                else
                    mcf = null;
                return success;
            }

            /// <summary>
            /// This functions "reads" all matches.
            /// </summary>
            /// <param name="mcf">The 'manto class file' containing the classifier(s)</param>
            /// <param name="img">The image to start search</param>
            /// <param name="left">The ( left, top, right, bottom) define the search region in image ( like the ccut operation )</param>
            /// <param name="vote">TRUE searches using the mutually agreeing classes</param>
            /// <param name="maxCount">How many matches should at most be returned</param>
            /// <param name="threshold">How obscure should the match be ( for example 0.5)</param>
            /// <param name="searchID">Assign an ID that identifies this search</param>
            /// <param name="xAdvance">Scanning step size (in pixels) used by this function in x direction. This step size should at least be as large as the character size. </param>
            /// <param name="yAdvance">Scanning step size (in pixels) used by this function in y direction. This step size should at least be as large as the character size. </param>
            /// <param name="radius"> radius is the minimum distance between search matches (yields to filtering results within a radius). </param>
            /// <param name="results">the returned search results handle</param>
            /// <returns>True on success</returns>
            /// <remarks>
            /// MCReadToken is like a combined MCSearch-MCSearchAll Search: beginning from the top left of the region specified by left, top, right, bottom the search image is scanned in MCSearch manner with x and y step size given by x_advance and y_advance. Then the search results are filtered in a radius way as used in the MCSearchAllEx function.
            /// Until now it is only possible to search for single unconnected characters, although MCReadToken provides an experimental way to read ligatures of fixed length. To do so one must learn special classifiers with control words like "++^C" or "3#^AÄ^L^8" so only pairs of characters or ligatures are read. By the way ggi, fi, tt, rt, AE can be read this way.
            /// </remarks>
            public static bool MCReadToken(MCF mcf, Image.IMG img, int left, int top, int right, int bottom,
                                    bool vote, bool pointSensity, int maxCount, double threshold, int searchID,
                                    int xAdvance, int yAdvance, int radius, out SEARCHRESULTS results)
            {
                IntPtr handle = IntPtr.Zero;
                // results is assigned regardless of success.
                bool success = Evtetix.Cvb.MantoLib.MCReadToken((IntPtr)mcf, (IntPtr)img, left, top, right, bottom,
                                    vote, pointSensity, maxCount, threshold, searchID, xAdvance, yAdvance, radius, out handle);
                results = (SEARCHRESULTS)handle;
                return success;
            }
            /// <summary>
            /// This functions "reads" all matches.
            /// </summary>
            /// <param name="mcf">The 'manto class file' containing the classifier(s)</param>
            /// <param name="img">The image to start search</param>
            /// <param name="left">The ( left, top, right, bottom) define the search region in image ( like the ccut operation )</param>
            /// <param name="vote">TRUE searches using the mutually agreeing classes</param>
            /// <param name="maxCount">How many matches should at most be returned</param>
            /// <param name="threshold">How obscure should the match be ( for example 0.5)</param>
            /// <param name="searchID">Assign an ID that identifies this search</param>
            /// <param name="xAdvance">Scanning step size (in pixels) used by this function in x direction. This step size should at least be as large as the character size. </param>
            /// <param name="yAdvance">Scanning step size (in pixels) used by this function in y direction. This step size should at least be as large as the character size. </param>
            /// <param name="radius"> radius is the minimum distance between search matches (yields to filtering results within a radius). </param>
            /// <param name="results">the returned shared search results, null on failure</param>
            /// <returns>True on success</returns>
            /// <remarks>
            /// MCReadToken is like a combined MCSearch-MCSearchAll Search: beginning from the top left of the region specified by left, top, right, bottom the search image is scanned in MCSearch manner with x and y step size given by x_advance and y_advance. Then the search results are filtered in a radius way as used in the MCSearchAllEx function.
            /// Until now it is only possible to search for single unconnected characters, although MCReadToken provides an experimental way to read ligatures of fixed length. To do so one must learn special classifiers with control words like "++^C" or "3#^AÄ^L^8" so only pairs of characters or ligatures are read. By the way ggi, fi, tt, rt, AE can be read this way.
            /// </remarks>
            public static bool MCReadToken(MCF mcf, Image.IMG img, int left, int top, int right, int bottom,
                                    bool vote, bool pointSensity, int maxCount, double threshold, int searchID,
                                    int xAdvance, int yAdvance, int radius, out SharedMantoResults results)
            {
                IntPtr handle = IntPtr.Zero;
                bool success = Evtetix.Cvb.MantoLib.MCReadToken((IntPtr)mcf, (IntPtr)img, left, top, right, bottom,
                                    vote, pointSensity, maxCount, threshold, searchID, xAdvance, yAdvance, radius, out handle);
                // Null on failure.
                if (success)
                    results = new SharedMantoResults(handle);
                else
                    results = null;
                return success;
            }

            /// <summary>
            /// This function calculates the center of weight of the black or white pixels in the image.
            /// </summary>
            /// <param name="img">the image</param>
            /// <param name="black">True uses black pixels, False uses white.</param>
            /// <param name="index">The appropriate mask image bit plane to use pixels from.</param>
            /// <param name="bottom">left, top, right and bottom specify the region of interest</param>
            /// <param name="xCenter">the calculated center of gravity x position</param>
            /// <param name="yCenter">the calculated center of gravity y position</param>
            /// <returns>True on success</returns>
            /// <remarks>if the image does not contain any pixels, xcenter and ycenter are set to x undefined.</remarks>
            public static bool CenterOfWeight(Image.IMG img, bool black, int index, int left, int top, int right, int bottom,
                            out int xCenter, out int yCenter)
            {
                return Evtetix.Cvb.MantoLib.CenterOfWeight((IntPtr)img, black, index, left, top, right, bottom, out xCenter, out yCenter);
            }

            /// <summary>
            /// This function calculates the best surrounding bounding box for the objects in the image depending on a threshold for the grayvalues.
            /// </summary>
            /// <param name="img">the image</param>
            /// <param name="index">The appropriate mask image bit plane to use pixels from.</param>
            /// <param name="bottom">left, top, right and bottom specify the region of interest</param>
            /// <param name="threshold">the threshold for the grayvalues (pixels unter the threshold are white, else black)</param>
            /// <param name="boxL">the coordinates of the bounding box surrounding all objects</param>
            /// <returns>True on success</returns>
            /// <remarks>if the image does not contain any pixels, the coordinates are set to x undefined.</remarks>
            public static bool BlackBox(Image.IMG img, int index, int left, int top, int right, int bottom,
                            int threshold, out int boxL, out int boxT, out int boxR, out int boxB)
            {
                return Evtetix.Cvb.MantoLib.BlackBox((IntPtr)img, index, left, top, right, bottom, threshold, out boxL, out boxT, out boxR, out boxB);
            }

            /// <summary>
            /// Queries the version of an image list.
            /// </summary>
            /// <param name="sil">The image list.</param>
            /// <param name="silVersion">The version number of the SIL.</param>
            /// <param name="currentVersion">The version number the imageprocessing.dll which will be able to open this SIL.</param>
            public static void GetSILVersion(SIL sil, out int silVersion, out int currentVersion)
            {
                Evtetix.Cvb.MantoLib.GetSILVersion((IntPtr)sil, out silVersion, out currentVersion);
            }
        }
        #endregion

        #region [Callback Functions]

        /// <summary>
        /// U1 marshals the bool return as a single byte, which is what native code reads. Without
        /// it, the default 4-byte bool marshalling would apply.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public delegate Boolean TLrnFPNotify(IntPtr pPrivate, TLrnFPNotifyRec notifyRec);

        // called with progress during the computation of a Manto Classifier File
        [return: MarshalAs(UnmanagedType.U1)]
        public delegate bool TMantoNotify(IntPtr pPrivate, TMantoNotifyRec notifyRec); // returns False if SHOULD CANCEL

        // called for each image in the SIL during filtering operation
        [return: MarshalAs(UnmanagedType.U1)]
        public delegate Boolean TOnImageEvent(IntPtr pPrivate, Image.IMG img, String classID);

        #endregion

        #region [Callback Data Structures]

        // Search results
        [StructLayout(LayoutKind.Sequential)]
        public struct TSResult
        {
            /// <summary>
            /// Field order and 4-byte sizes must match the native record exactly, because
            /// PtrToStructure and MCSearchResultRef copy it field by field.
            /// </summary>
            public Int32 CLS;	/*CLS number*/
            public Int32 X;		/*x position the character was found in the processed image*/
            public Int32 Y;		/*y position the character was found in the processed image*/
            public Int32 ID;	/*Recognition Identifier*/
            public float Conf;	/*confidence of the character match*/
        }

        // Called with progress during the computation of a Manto Classifier File
        [StructLayout(LayoutKind.Sequential)]
        public struct TLrnFPNotifyRec
        {
            /// <summary>
            /// Ranges from 0 to nCEPT - 1 during MCFindCounterExamples.
            /// </summary>
            public Int32 TrialNr; /*TrialNr that takes place [0..NCEPT-1] */
            public LFPState State;
            public Int32 NFalsePos; /*number of false positives during search process */
            /// <summary>
            /// Marshalled as a handle field, so the struct's size depends on the process bitness.
            /// </summary>
            public SEARCHRESULTS SearchResults; /*search result of the trial*/
            /// <summary>
            /// SizeConst 9 reserves space for the native reserved area. Changing it shifts the size
            /// of the record that native code writes through the ref parameters.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
            internal Int32[] Reserved; // security reserved for internal usage.
        }

        // Progress notification for a time consuming Manto operation
        [StructLayout(LayoutKind.Sequential)]
        public struct TMantoNotifyRec
        {
            /// <summary>
            /// Progress fraction between 0 and 1. For example, 0.25 means a quarter of the work is
            /// done.
            /// </summary>
            public double FractionDone; /* [0..1] */
            public LFPState State;
            /// <summary>
            /// Must stay 9 ints to match the native layout, as in TLrnFPNotifyRec.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
            internal Int32[] Reserved; // security reserved for internal usage.
        }

        #endregion
    }
}
