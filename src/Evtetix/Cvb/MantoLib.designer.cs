namespace Evtetix.Cvb {
    using System;
    using System.Runtime.InteropServices;
    
    [System.Security.SuppressUnmanagedCodeSecurity()]
    internal static class MantoLib {
        
        /// <summary>
        /// The library to call for the Manto library.
        /// </summary>
        public const string MANTOLIB = "Manto";
        
        /// <summary>
        /// The library to call for CenterOfWeight and BlackBox.
        /// </summary>
        public const string MANTOMNISTLIB = "mantoMNIST";
        
        /// <summary>
        /// Learns an handler computing subsystem (MC file) from an image list
        /// using a given control word.
        /// </summary>
        /// <param name="sil">
        /// The image list to learn from.
        /// </param>
        /// <param name="mantoControlWord">
        /// This contains all the settings that define the detail of the learning.
        /// See the user manual for details.
        /// </param>
        /// <param name="fNotify">
        /// If this is not NULL, it is called from time to time to inform the
        /// calling program about the current state of the learning.
        /// </param>
        /// <param name="pPrivate">
        /// If this is not NULL, it is passed to the notification function.
        /// </param>
        /// <param name="MCF">
        /// receives a reference to the generated handler computing subsystem (MC
        /// file) if return value is not NULL
        /// </param>
        /// <returns>
        /// TRUE if successful.
        /// </returns>
        [DllImport(MANTOLIB)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool CreateMCFromImageList(IntPtr sil, string mantoControlWord, global::Cvb.Manto.TMantoNotify fNotify, IntPtr pPrivate, int boundary, out IntPtr mcf);
        
        /// <summary>
        /// adds a client to a given handler computing subsystem.
        /// </summary>
        /// <param name="MCF">
        /// the handler computing subsystem
        /// </param>
        [DllImport(MANTOLIB)]
        public static extern void ShareMC(IntPtr mcf);
        
        /// <summary>
        /// This function is called whenever a certain client of the image list is
        /// not needed any more
        /// </summary>
        /// <param name="MCF">
        /// refers to the handler computing subsystem (MC file)
        /// </param>
        [DllImport(MANTOLIB)]
        public static extern void ReleaseMC(IntPtr mcf);
        
        /// <summary>
        /// loads a handler computing subsystem (MC file) from a file.
        /// </summary>
        /// <param name="filename">
        /// specifies the file to load
        /// </param>
        /// <param name="MCF">
        /// is the pointer at the loaded handler computing subsystem if return
        /// value is not NULL
        /// </param>
        /// <returns>
        /// TRUE if successful.
        /// </returns>
        [DllImport(MANTOLIB)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool LoadMC([MarshalAs(UnmanagedType.LPStr)] string filename, out IntPtr mcf);
        
        /// <summary>
        /// stores a given handler computing subsystem (MC file) to a given file.
        /// </summary>
        /// <param name="filename">
        /// specifies the file to store to
        /// </param>
        /// <param name="MCF">
        /// is the reference at the stored handler computing subsystem (MC file)
        /// </param>
        /// <returns>
        /// TRUE if successful
        /// </returns>
        [DllImport(MANTOLIB)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool StoreMC(string filename, IntPtr mcf);
        
        /// <summary>
        /// Searches for patterns in a given rectangle in a given image using
        /// handlers defined in a given handler computing subsystem.
        /// </summary>
        /// <param name="MCF">
        /// The handler computing subsystem (MC file).
        /// </param>
        /// <param name="img">
        /// The image.
        /// </param>
        /// <param name="left">
        /// Define the rectangle surrounding the search area.
        /// </param>
        /// <param name="top">
        /// Define the rectangle surrounding the search area.
        /// </param>
        /// <param name="right">
        /// Define the rectangle surrounding the search area.
        /// </param>
        /// <param name="bottom">
        /// Define the rectangle surrounding the search area.
        /// </param>
        /// <param name="vote">
        /// If nonzero, the results of the different classes are combined by
        /// majority vote, otherwise the best matching class determines the
        /// result. In other words, setting this to non-zero decreases error
        /// rates in centain cases, but blocks the possibility to get multiple
        /// overlapping results (only the best is reported).
        /// </param>
        /// <param name="dotSensitivity">
        /// The Manto classifier is designed to simulate the area sensitivity of
        /// human vision, where the sensitivity is proportional to the area of
        /// things like ink or background. I.e. a grey-value dot of one pixel in
        /// size would neither strongly support nor prevent a class from being
        /// the result. If this parameter is non-zero, this "weak" behaviour is
        /// changed into a detection of grey-value dots. This can be useful to
        /// detect e.g. small objects (in some cases).
        /// </param>
        /// <param name="createResultImage">
        /// For debugging purposes (and in some rare exotic applications)
        /// this can be set to TRUE, so a result image is generarted.
        /// </param>
        /// <param name="xPos">
        /// resulting x-position
        /// </param>
        /// <param name="yPos">
        /// esulting y-position
        /// </param>
        /// <param name="quality">
        /// match quality
        /// </param>
        /// <param name="resultImage">
        /// NULL if createResultImage is FALSE
        /// </param>
        [DllImport(MANTOLIB)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool MCSearch(IntPtr mcf, IntPtr img, int left, int top, int right, int bottom, [MarshalAs(UnmanagedType.U1)] bool vote, [MarshalAs(UnmanagedType.U1)] bool dotSensitivity, [MarshalAs(UnmanagedType.U1)] bool createResultImage, out double xPos, out double yPos, out double quality, [MarshalAs(UnmanagedType.LPStr)] System.Text.StringBuilder classID, out IntPtr resultImage);
        
        /// <summary>
        /// You can get the corresponding n of a class ID with this function
        /// </summary>
        /// <param name="MCF">
        /// The handler computing subsystem (MC file)
        /// </param>
        /// <param name="ClassID">
        /// class ID
        /// </param>
        /// <returns>
        /// corresponding n of a class ID
        /// </returns>
        [DllImport(MANTOLIB)]
        public static extern int MCClassIDToClassIndex(IntPtr mcf, string classID);
        
        /// <summary>
        /// You can get the string of a certain classIndex with this function.
        /// </summary>
        /// <param name="MCF">
        /// The handler computing subsystem (MC file)
        /// </param>
        /// <param name="ClassIndex">
        /// The number of the class, from 1 to MCGetNumClasses
        /// </param>
        /// <returns>
        /// pointer to the corresponding class ID
        /// </returns>
        [DllImport(MANTOLIB)]
        public static extern IntPtr MCClassIndexToClassID(IntPtr mcf, int classIndex);
        
        /// <summary>
        /// Tests a given handler computing subsystem using a given test.
        /// </summary>
        /// <param name="mcf">
        /// is the handler computing subsystem (MC file) to be tested
        /// </param>
        /// <param name="testList">
        /// specifies the image list to be used as testing set.
        /// </param>
        /// <param name="vote">
        /// If nonzero, the results of the different classes are combined by
        /// majority vote, otherwise the best matching class determines the
        /// result. In other words, setting this to non-zero decreases error
        /// rates in centain cases, but blocks the possibility to get multiple
        /// overlapping results (only the best is reported).
        /// </param>
        /// <param name="errorRate">
        /// Resulting error rate in %.
        /// </param>
        /// <returns>
        /// Success flag
        /// </returns>
        [DllImport(MANTOLIB)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool MCTestCLFWithImageList(IntPtr mcf, IntPtr testList, [MarshalAs(UnmanagedType.U1)] bool vote, out double errorRate);
        
        /// <summary>
        /// Retrieves some information about a given handler computing subsystem
        /// (MC file).
        /// </summary>
        /// <param name="MCF">
        /// The handler computing subsystem (MC file).
        /// </param>
        /// <param name="width">
        /// Resulting sample rectangle width .
        /// </param>
        /// <param name="height">
        /// Resulting sample rectangle height .
        /// </param>
        /// <param name="x">
        /// Resulting center of gravity x position within rectangle.
        /// </param>
        /// <param name="y">
        /// Resulting center of gravity y position within rectangle.
        /// </param>
        /// <param name="Dimension">
        /// Resulting dimension [2..4].
        /// </param>
        [DllImport(MANTOLIB)]
        public static extern void GetMCDimensions(IntPtr mcf, out int width, out int height, out int x, out int y, out int dimension);
        
        /// <summary>
        /// Retrieves the number of classes currently available within a given
        /// handler computing subsystem (MC file).
        /// </summary>
        /// <param name="mcf">
        /// The handler computing subsystem (MC file).
        /// </param>
        /// <returns>
        /// Number of classes
        /// </returns>
        [DllImport(MANTOLIB)]
        public static extern int GetMCNumClasses(IntPtr mcf);
        
        /// <summary>
        /// Retrieves a string describing how a given handler computing subsystem
        /// was generated from an image list.
        /// </summary>
        /// <param name="MCF">
        /// The handler computing subsystem (MC file).
        /// </param>
        /// <returns>
        /// pointer to null terminated string
        /// </returns>
        [DllImport(MANTOLIB)]
        public static extern IntPtr GetMCControlword(IntPtr mcf);
        
        /// <summary>
        /// Sets the comment string of a given handler computing subsystem (MC
        /// file).
        /// </summary>
        /// <param name="mcf">
        /// The handler computing subsystem (MC file).
        /// </param>
        /// <param name="comment">
        /// Specifies the comment string.
        /// </param>
        [DllImport(MANTOLIB)]
        public static extern void SetMCComment(IntPtr mcf, string comment);
        
        /// <summary>
        /// Retrieves a string describing how a given handler computing subsystem
        /// was generated from an image list.
        /// </summary>
        /// <param name="mcf">
        /// The handler computing subsystem (MC file).
        /// </param>
        /// <returns>
        /// pointer to null terminated string
        /// </returns>
        [DllImport(MANTOLIB)]
        public static extern IntPtr GetMCComment(IntPtr mcf);
        
        /// <summary>
        /// Retrieves some information about the process which was used to learn a
        /// given handler computing subsystem.
        /// </summary>
        /// <param name="mcf">
        /// The handler computing subsystem (MC file).
        /// </param>
        [DllImport(MANTOLIB)]
        public static extern double GetMCLearnResult(IntPtr mcf);
        
        /// <summary>
        /// Sets the excluded class string of a given handler computing subsystem
        /// (MC file).
        /// </summary>
        /// <param name="mcf">
        /// The handler computing subsystem (MC file).
        /// </param>
        /// <param name="ClassID">
        /// Specifies the classID or "*" to allow all.
        /// </param>
        [DllImport(MANTOLIB)]
        public static extern void SetMCExcludedClass(IntPtr mcf, string classID);
        
        /// <summary>
        /// Retrieves a string describing the excluded class of a given handler
        /// computing subsystem (MC file).
        /// </summary>
        /// <param name="mcf">
        /// The handler computing subsystem (MC file).
        /// </param>
        /// <returns>
        /// pointer to null terminated string
        /// </returns>
        [DllImport(MANTOLIB)]
        public static extern IntPtr GetMCExcludedClass(IntPtr mcf);
        
        /// <summary>
        /// Retrieves the decision boundary type of a given handler computing
        /// subsystem (MC file).
        /// </summary>
        /// <param name="mcf">
        /// The handler computing subsystem (MC file).
        /// </param>
        [DllImport(MANTOLIB)]
        public static extern int GetMCBoundaryType(IntPtr mcf);
        
        /// <summary>
        /// Searches for all patterns in a given rectangle in a given image.
        /// </summary>
        /// <param name="mcf">
        /// The handler computing subsystem (MC file).
        /// </param>
        /// <param name="img">
        /// The image.
        /// </param>
        /// <param name="left">
        /// Define the rectangle surrounding the search area.
        /// </param>
        /// <param name="top">
        /// Define the rectangle surrounding the search area.
        /// </param>
        /// <param name="right">
        /// Define the rectangle surrounding the search area.
        /// </param>
        /// <param name="bottom">
        /// Define the rectangle surrounding the search area.
        /// </param>
        /// <param name="vote">
        /// If nonzero, the results of the different classes are combined by
        /// majority vote, otherwise the best matching class determines the
        /// result. In other words, setting this to non-zero decreases error
        /// rates in centain cases, but blocks the possibility to get multiple
        /// overlapping results (only the best is reported).
        /// </param>
        /// <param name="dotSensitivity">
        /// The Manto classifier is designed to simulate the area sensitivity of
        /// human vision, where the sensitivity is proportional to the area of
        /// things like ink or background. I.e. a grey-value dot of one pixel in
        /// size would neither strongly support nor prevent a class from being
        /// the result. If this parameter is non-zero, this "weak" behaviour is
        /// changed into a detection of grey-value dots. This can be useful to
        /// detect e.g. small objects (in some cases).
        /// </param>
        /// <param name="results">
        /// The resulting results or NULL if no results
        /// </param>
        /// <returns>
        /// TRUE if there are results, FALSE if not
        /// </returns>
        [DllImport(MANTOLIB)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool MCSearchAll(IntPtr mcf, IntPtr img, int left, int top, int right, int bottom, [MarshalAs(UnmanagedType.U1)] bool vote, [MarshalAs(UnmanagedType.U1)] bool dotSensitivity, int maxCount, double threshold, int searchID, out IntPtr results);
        
        /// <summary>
        /// Searches for all patterns in a given rectangle in a given image that
        /// have a matchResult greater than or equal to the specified threshold.
        /// </summary>
        /// <param name="mcf">
        /// The handler computing subsystem (MC file).
        /// </param>
        /// <param name="img">
        /// The image.
        /// </param>
        /// <param name="left">
        /// Define the rectangle surrounding the search area.
        /// </param>
        /// <param name="top">
        /// Define the rectangle surrounding the search area.
        /// </param>
        /// <param name="right">
        /// Define the rectangle surrounding the search area.
        /// </param>
        /// <param name="bottom">
        /// Define the rectangle surrounding the search area.
        /// </param>
        /// <param name="results">
        /// The resulting results or NULL if no results
        /// </param>
        /// <returns>
        /// TRUE if there are results, FALSE if not
        /// </returns>
        [DllImport(MANTOLIB)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool MCSearchAllEx(IntPtr mcf, IntPtr img, int left, int top, int right, int bottom, [MarshalAs(UnmanagedType.U1)] bool vote, [MarshalAs(UnmanagedType.U1)] bool dotSensitivity, int maxCount, double threshold, int searchID, int granularity, out IntPtr results);
        
        /// <summary>
        /// Set callback function.
        /// </summary>
        /// <param name="MCF">
        /// The handler computing subsystem (MC file).
        /// </param>
        /// <param name="Data">
        /// The client data to be passed with the callback function.
        /// </param>
        /// <param name="fNotify">
        /// The callback function.
        /// </param>
        [DllImport(MANTOLIB)]
        public static extern void SetMCSearchCallback(IntPtr mcf, ref global::Cvb.Manto.TMantoNotifyRec notifyData, global::Cvb.Manto.TMantoNotify fNotify);
        
        /// <summary>
        /// Releases a corresponding search result set.
        /// </summary>
        /// <param name="SearchResults">
        /// The search results.
        /// </param>
        [DllImport(MANTOLIB)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool MCReleaseResults(IntPtr results);
        
        /// <summary>
        /// Retrieves the n-th entry of a corresponding search result set.
        /// </summary>
        /// <param name="SearchResults">
        /// The search results.
        /// </param>
        /// <param name="i">
        /// Index from [0..NumResults0 and returns the corresponding
        /// TSResult.
        /// </param>
        /// <returns>
        /// The n-th entry of a search result set or
        /// </returns>
        [DllImport(MANTOLIB)]
        public static extern IntPtr MCSearchResult(IntPtr results, int index);
        
        /// <summary>
        /// Retrieves the n-th entry of a corresponding search result set as
        /// copy.
        /// </summary>
        /// <param name="SearchResults">
        /// The search results.
        /// </param>
        /// <param name="i">
        /// Index from [0..NumResults0 and returns the corresponding
        /// TSResult.
        /// </param>
        /// <param name="searchResult">
        /// The search results.
        /// </param>
        /// <returns>
        /// Success flag.
        /// </returns>
        [DllImport(MANTOLIB)]
        public static extern bool MCSearchResultRef(IntPtr results, int index, out global::Cvb.Manto.TSResult result);
        
        /// <summary>
        /// Retracts the n-th result from a corresponding search result set.
        /// </summary>
        /// <param name="SearchResults">
        /// The search results.
        /// </param>
        /// <param name="i">
        /// Index from [0..NumResults0 and returns the corresponding
        /// TSResult.
        /// </param>
        /// <returns>
        /// Success flag.
        /// </returns>
        [DllImport(MANTOLIB)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool MCRetractSearchResult(IntPtr results, int index);
        
        /// <summary>
        /// Gets the number of results.
        /// </summary>
        /// <param name="SearchResults">
        /// The search results.
        /// </param>
        /// <returns>
        /// The number of results.
        /// </returns>
        [DllImport(MANTOLIB)]
        public static extern int MCSearchResultsCount(IntPtr results);
        
        /// <summary>
        /// Sorts the search results by their confidence in both criteria.
        /// </summary>
        /// <param name="SearchResults">
        /// The results.
        /// </param>
        /// <returns>
        /// Success flag
        /// </returns>
        [DllImport(MANTOLIB)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool MCSortResultsByConfidence(IntPtr results);
        
        /// <summary>
        /// Sorts search results in a way, that the n-th element of
        /// </summary>
        /// <param name="SearchResults">
        /// The results.
        /// </param>
        /// <param name="x">
        /// X-position.
        /// </param>
        /// <param name="y">
        /// Y-position.
        /// </param>
        /// <returns>
        /// Success flag
        /// </returns>
        [DllImport(MANTOLIB)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool MCSortResultsByPosition(IntPtr results, double x, double y);
        
        /// <summary>
        /// Truncates a search result set to n entries.
        /// </summary>
        /// <param name="SearchResults">
        /// The search result set.
        /// </param>
        /// <param name="n">
        /// The number of entries to keep.
        /// </param>
        /// <returns>
        /// Success flag
        /// </returns>
        [DllImport(MANTOLIB)]
        public static extern bool MCTruncateResults(IntPtr results, int n);
        
        /// <summary>
        /// Appends search results.
        /// </summary>
        /// <param name="SearchResults1">
        /// The resulting search result.
        /// </param>
        /// <param name="SearchResults2">
        /// The search result to append. This search result set is released as
        /// well.
        /// </param>
        /// <returns>
        /// Success flag
        /// </returns>
        [DllImport(MANTOLIB)]
        public static extern bool MCAppendResults(ref IntPtr results1, IntPtr results2);
        
        /// <summary>
        /// Sorts search results and separates overlapping results.
        /// </summary>
        /// <param name="SearchResults">
        /// The search result set.
        /// </param>
        /// <param name="separation">
        /// Minimal distance of two results in pixels.
        /// </param>
        /// <returns>
        /// Success flag
        /// </returns>
        [DllImport(MANTOLIB)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool MCSeparateResults(IntPtr results, int separation);
        
        /// <summary>
        /// Creates a new image list with default parameters.
        /// </summary>
        /// <returns>
        /// TRUE if it is okay.
        /// </returns>
        [DllImport(MANTOLIB)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool CreateImageList(int width, int height, int x, int y, int dimension, int maxDAlpha, int maxDX, int maxDY, out IntPtr sil);
        
        /// <summary>
        /// Addes a client to a given image list.
        /// </summary>
        [DllImport(MANTOLIB)]
        public static extern void ShareImageList(IntPtr sil);
        
        /// <summary>
        /// Releases a client from a given image list.
        /// </summary>
        [DllImport(MANTOLIB)]
        public static extern void ReleaseImageList(IntPtr sil);
        
        /// <summary>
        /// Loads an image list from a given file.
        /// </summary>
        /// <param name="sil">
        /// The pointer at the loaded image list if return value is not NULL.
        /// </param>
        /// <returns>
        /// TRUE if it is okay.
        /// </returns>
        [DllImport(MANTOLIB)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool LoadImageList([MarshalAs(UnmanagedType.LPStr)] string filename, out IntPtr sil);
        
        /// <summary>
        /// Stores a given image list into a given file.
        /// </summary>
        /// <param name="filename">
        /// Specifies the file to store to
        /// </param>
        /// <param name="SIL">
        /// Specifies the image list to get stored.
        /// </param>
        /// <returns>
        /// TRUE if it is okay.
        /// </returns>
        [DllImport(MANTOLIB)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool StoreImageList(string filename, IntPtr sil);
        
        /// <summary>
        /// Merges two given image lists.
        /// </summary>
        /// <param name="SIL1">
        /// The first image list. The result is stored here.
        /// </param>
        /// <param name="SIL2">
        /// The second image list. This image list is released.
        /// </param>
        /// <returns>
        /// TRUE if it is okay.
        /// </returns>
        [DllImport(MANTOLIB)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool MergeImageLists(IntPtr sil1, IntPtr sil2);
        
        /// <summary>
        /// Adds a sample to a given image list.
        /// </summary>
        /// <param name="sil">
        /// Specifies the image list.
        /// </param>
        /// <param name="img">
        /// Specifies the image, which is the sample.
        /// </param>
        /// <param name="x">
        /// Specifies the center of gravity of the sample within the image.
        /// </param>
        /// <param name="y">
        /// Specifies the center of gravity of the sample within the image.
        /// </param>
        /// <param name="ClassID">
        /// Specifies the class ID of the sample.
        /// </param>
        /// <returns>
        /// TRUE if successful.
        /// </returns>
        [DllImport(MANTOLIB)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool AddImageListItem(IntPtr sil, IntPtr img, int x, int y, string classID);
        
        /// <summary>
        /// Deletes a sample from a given image list.
        /// </summary>
        /// <param name="sil">
        /// The image list.
        /// </param>
        /// <param name="ClassID">
        /// The class to delete the sample from.
        /// </param>
        /// <param name="index">
        /// index of the sample.
        /// </param>
        /// <returns>
        /// TRUE if successful.
        /// </returns>
        [DllImport(MANTOLIB)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool DeleteImageListItem(IntPtr sil, string classID, int itemIndex);
        
        /// <summary>
        /// Removes a class from a given image list.
        /// </summary>
        /// <param name="sil">
        /// The image list.
        /// </param>
        /// <param name="ClassID">
        /// The class ID.
        /// </param>
        /// <returns>
        /// TRUE if successful.
        /// </returns>
        [DllImport(MANTOLIB)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool DeleteImageListClass(IntPtr sil, string classID);
        
        /// <summary>
        /// renames a given sample of a sample class.
        /// </summary>
        /// <param name="sil">
        /// The image list to rename the sample in.
        /// </param>
        /// <param name="classID">
        /// The current class ID to rename.
        /// </param>
        /// <param name="itemIndex">
        /// The index of the item to rename.
        /// </param>
        /// <param name="newClassID">
        /// The new class ID.
        /// </param>
        /// <returns>
        /// TRUE if successful.
        /// </returns>
        [DllImport(MANTOLIB)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool ChangeImageListItemClassID(IntPtr sil, string classID, int itemIndex, string newClassID);
        
        /// <summary>
        /// renames a whole sample class.
        /// </summary>
        /// <param name="sil">
        /// The image list to rename the sample class in.
        /// </param>
        /// <param name="ClassID">
        /// The current class ID of the class to rename.
        /// </param>
        /// <param name="NewClassID">
        /// The new class ID of all samples in this class.
        /// </param>
        /// <returns>
        /// TRUE if successful.
        /// </returns>
        [DllImport(MANTOLIB)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool ChangeImageListClassID(IntPtr sil, string classID, string newClassID);
        
        /// <summary>
        /// Retrieves default sample rectangle width and height, the center of
        /// gravity position within this sample rectangle, and the dimension of
        /// the features used within this image list.
        /// </summary>
        /// <param name="sil">
        /// The image list.
        /// </param>
        /// <param name="width">
        /// Receives the width of the sample rectangle.
        /// </param>
        /// <param name="height">
        /// Receives the height of the sample rectangle.
        /// </param>
        /// <param name="x">
        /// Receives the x position of the center of gravity within
        /// the sample rectangle.
        /// </param>
        /// <param name="y">
        /// Receives the y position of the center of gravity within
        /// the sample rectangle.
        /// </param>
        /// <param name="Dimension">
        /// Receives the dimension of the features.
        /// </param>
        [DllImport(MANTOLIB)]
        public static extern void GetImageListDimensions(IntPtr sil, out int width, out int height, out int x, out int y, out int dimension);
        
        /// <summary>
        /// Retrieves the design displacements for both directions (x- and
        /// y-direction) which are used to generate virtual samples autmatically.
        /// </summary>
        /// <param name="sil">
        /// The image list.
        /// </param>
        /// <param name="maxDX">
        /// Receives the displacement of the rectangle in both
        /// directions which is taken as a basis for all virtual
        /// samples
        /// </param>
        /// <param name="maxDAlpha">
        /// Max alpha angle in 1/4 degree.
        /// </param>
        [DllImport(MANTOLIB)]
        public static extern void GetImageListDisplacements(IntPtr sil, out int maxDX, out int maxDY, out int maxDAlpha);
        
        /// <summary>
        /// Retrieves the design symmetries which are used to generate virtual
        /// samples autmatically.
        /// </summary>
        /// <param name="sil">
        /// The image list.
        /// </param>
        /// <param name="Id">
        /// Resulting design symmetries.
        /// </param>
        [DllImport(MANTOLIB)]
        public static extern void GetImageListSymmetries(IntPtr sil, [MarshalAs(UnmanagedType.U1)] out bool id, [MarshalAs(UnmanagedType.U1)] out bool mirrorX, [MarshalAs(UnmanagedType.U1)] out bool mirrorY, [MarshalAs(UnmanagedType.U1)] out bool mirrorXY);
        
        /// <summary>
        /// Sets the design symmetries which are used to generate virtual samples
        /// autmatically.
        /// </summary>
        /// <param name="sil">
        /// The image list.
        /// </param>
        /// <param name="ID">
        /// The design symmetries.
        /// </param>
        /// <returns>
        /// TRUE if successful.
        /// </returns>
        [DllImport(MANTOLIB)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool SetImageListSymmetries(IntPtr sil, [MarshalAs(UnmanagedType.U1)] bool id, [MarshalAs(UnmanagedType.U1)] bool mirrorX, [MarshalAs(UnmanagedType.U1)] bool mirrorY, [MarshalAs(UnmanagedType.U1)] bool mirrorXY);
        
        /// <summary>
        /// Retrieves the number of samples of a given sample class.
        /// </summary>
        /// <param name="sil">
        /// The image list to retrieve the number of samples from.
        /// </param>
        /// <param name="ClassID">
        /// The classID of the class to retrieve the number of samples
        /// from.
        /// </param>
        /// <returns>
        /// The Number of samples for object
        /// </returns>
        [DllImport(MANTOLIB)]
        public static extern int GetImageListNumSamples(IntPtr sil, string classID);
        
        /// <summary>
        /// Retrieves the number of samples of a given sample class by its number.
        /// </summary>
        /// <param name="sil">
        /// The image list to retrieve the number of samples from.
        /// </param>
        /// <param name="ClassIndex">
        /// The class index of the class to retrieve the number of samples
        /// from.
        /// </param>
        /// <returns>
        /// The Number of samples for object
        /// </returns>
        [DllImport(MANTOLIB)]
        public static extern int GetImageListNumSamplesX(IntPtr sil, int classIndex);
        
        /// <summary>
        /// Retrieves the number of classes available within a given image list.
        /// </summary>
        /// <param name="sil">
        /// The image list to retrieve the number of classes from.
        /// </param>
        /// <returns>
        /// The number of classes available
        /// </returns>
        [DllImport(MANTOLIB)]
        public static extern int GetImageListNumClasses(IntPtr sil);
        
        /// <summary>
        /// Retrieves an item of a given class from a given image list.
        /// </summary>
        /// <param name="sil">
        /// Image list.
        /// </param>
        /// <param name="ClassID">
        /// The class ID of the class.
        /// </param>
        /// <param name="index">
        /// The number of the item to retrieve.
        /// </param>
        /// <returns>
        /// pointer to pixel data of item
        /// </returns>
        [DllImport(MANTOLIB)]
        public static extern IntPtr GetImageListItem(IntPtr sil, string classID, int index);
        
        /// <summary>
        /// Retrieves an item of a given class from a given image list.
        /// </summary>
        /// <param name="sil">
        /// The image list to retrieve the item from.
        /// </param>
        /// <param name="ClassIndex">
        /// The class Index of the class to retrieve the item from.
        /// </param>
        /// <param name="index">
        /// The number of the item to retrieve from the class.
        /// </param>
        /// <returns>
        /// The image data of item.
        /// </returns>
        [DllImport(MANTOLIB)]
        public static extern IntPtr GetImageListItemX(IntPtr sil, int classIndex, int index);
        
        /// <summary>
        /// Converts a given image list class ID to its corresponding index.
        /// </summary>
        /// <param name="SIL">
        /// The image list.
        /// </param>
        /// <param name="ClassID">
        /// The class ID
        /// </param>
        /// <returns>
        /// The corresponding index
        /// </returns>
        [DllImport(MANTOLIB)]
        public static extern int ImageListClassIDToClassIndex(IntPtr sil, string classID);
        
        /// <summary>
        /// Converts a given image list class index to its corresponding class ID.
        /// </summary>
        /// <param name="SIL">
        /// The image list.
        /// </param>
        /// <param name="ClassIndex">
        /// The class index
        /// </param>
        /// <returns>
        /// pixel data of the corresponding class
        /// </returns>
        [DllImport(MANTOLIB)]
        public static extern IntPtr ImageListClassIndexToClassID(IntPtr sil, int classIndex);
        
        /// <summary>
        /// Sets the maximum number of samples per class in a given image list.
        /// </summary>
        /// <param name="sil">
        /// The image list to set the maximum samples per class in.
        /// </param>
        /// <param name="SamplesPerImage">
        /// The maximum number of samples to set.
        /// </param>
        [DllImport(MANTOLIB)]
        public static extern void SetImageListSamplesPerImage(IntPtr sil, int samplesPerImage);
        
        /// <summary>
        /// Retrieves the maximum number of samples per class of a given image
        /// list.
        /// </summary>
        /// <param name="sil">
        /// The image list to get the maximum number of samples per class from.
        /// </param>
        /// <returns>
        /// The maximum number of samples
        /// </returns>
        [DllImport(MANTOLIB)]
        public static extern int GetImageListSamplesPerImage(IntPtr sil);
        
        /// <summary>
        /// Sets the design displacement in alpha.
        /// </summary>
        /// <param name="sil">
        /// The image list to set the design displacement in alpha in.
        /// </param>
        /// <param name="dAlpha">
        /// The design displacement in alphe, 1/4 deg units
        /// </param>
        [DllImport(MANTOLIB)]
        public static extern void SetImageListDAlpha(IntPtr sil, int dAlpha);
        
        /// <summary>
        /// Retrieves the design displacement in alpha of a given image list.
        /// </summary>
        /// <param name="sil">
        /// The image list to get the design displacement in alpha from.
        /// </param>
        /// <returns>
        /// Displacement in 1/4 degree.
        /// </returns>
        [DllImport(MANTOLIB)]
        public static extern int GetImageListDAlpha(IntPtr sil);
        
        /// <summary>
        /// Sets the design displacement in x.
        /// </summary>
        /// <param name="sil">
        /// The image list to set the design displacement in x in.
        /// </param>
        /// <param name="dX">
        /// The design displacement in x.
        /// </param>
        [DllImport(MANTOLIB)]
        public static extern void SetImageListDX(IntPtr sil, int dX);
        
        /// <summary>
        /// Retrieves the design displacement in x of a given image list.
        /// </summary>
        /// <param name="sil">
        /// The image list to get the design displacement in x from.
        /// </param>
        /// <returns>
        /// The design displacement in x
        /// </returns>
        [DllImport(MANTOLIB)]
        public static extern int GetImageListDX(IntPtr sil);
        
        /// <summary>
        /// Sets the design displacement in y.
        /// </summary>
        /// <param name="sil">
        /// The image list to set the design displacement in y in.
        /// </param>
        /// <param name="dY">
        /// The design displacement in y.
        /// </param>
        [DllImport(MANTOLIB)]
        public static extern void SetImageListDY(IntPtr sil, int dY);
        
        /// <summary>
        /// Retrieves the design displacement in y of a given image list.
        /// </summary>
        /// <param name="sil">
        /// The image list to get the design displacement in y from.
        /// </param>
        /// <returns>
        /// The design displacement in y
        /// </returns>
        [DllImport(MANTOLIB)]
        public static extern int GetImageListDY(IntPtr sil);
        
        /// <summary>
        /// Retrieves a sample result rectangle in a given image list for a given
        /// image.
        /// </summary>
        /// <param name="sil">
        /// The image list to get the maximum sample rectangle from.
        /// </param>
        /// <param name="img">
        /// The image.
        /// </param>
        /// <param name="left">
        /// Receives the boundaries of a result sample rectangle at a certain
        /// position within the image.
        /// </param>
        /// <param name="top">
        /// Receives the boundaries of a result sample rectangle at a certain
        /// position within the image.
        /// </param>
        /// <param name="right">
        /// Receives the boundaries of a result sample rectangle at a certain
        /// position within the image.
        /// </param>
        /// <param name="bottom">
        /// Receives the boundaries of a result sample rectangle at a certain
        /// position within the image.
        /// </param>
        /// <returns>
        /// Success flag
        /// </returns>
        [DllImport(MANTOLIB)]
        public static extern bool GetImageListMaxSampleRect(IntPtr sil, IntPtr img, out int msl, out int mst, out int msr, out int msb);
        
        /// <summary>
        /// Retrieves the name of the image list.
        /// </summary>
        /// <param name="SIL">
        /// Image list.
        /// </param>
        /// <returns>
        /// name of the image list
        /// </returns>
        [DllImport(MANTOLIB)]
        [Obsolete("Not supported in managed applications in this version", true)]
        public static extern string GetImageListName(IntPtr sil);
        
        /// <summary>
        /// Sets the name of the image list.
        /// </summary>
        /// <param name="SIL">
        /// Image list.
        /// </param>
        /// <param name="name">
        /// to set the name to.
        /// </param>
        [DllImport(MANTOLIB)]
        public static extern void SetImageListName(IntPtr sil, string name);
        
        /// <summary>
        /// Enumerates all images of a given image list but using a callback
        /// function to get the images one-by-one.
        /// </summary>
        /// <param name="sil">
        /// Image list to generate the image from.
        /// </param>
        /// <param name="ClassID">
        /// Select the images of the class with the given
        /// ClassID.
        /// </param>
        /// <param name="onImage">
        /// callback event function
        /// </param>
        /// <param name="PV">
        /// User pointer.
        /// </param>
        /// <returns>
        /// The number of images.
        /// </returns>
        [DllImport(MANTOLIB)]
        public static extern int ImageListEnumerate(IntPtr sil, string classID, global::Cvb.Manto.TOnImageEvent onImage, IntPtr pOnImageData);
        
        /// <summary>
        /// Enumerates all images of a given image list but using a callback
        /// function to get the images one-by-one.
        /// </summary>
        /// <param name="sil">
        /// Image list to generate the image from.
        /// </param>
        /// <param name="ClassID">
        /// Select the images of the class with the given
        /// ClassID.
        /// </param>
        /// <param name="sampleIndex">
        /// Enumerate only one sample.
        /// </param>
        /// <param name="onImage">
        /// callback event function
        /// </param>
        /// <param name="PV">
        /// User pointer.
        /// </param>
        /// <returns>
        /// The number of images.
        /// </returns>
        [DllImport(MANTOLIB)]
        public static extern int ImageListEnumerateSample(IntPtr sil, string classID, int sampleIndex, global::Cvb.Manto.TOnImageEvent onImage, IntPtr pOnImageData);
        
        /// <summary>
        /// Splits a given image list randomly into two image lists.
        /// </summary>
        /// <param name="SIL">
        /// The image list. This list is released after this call.
        /// </param>
        /// <param name="maxSamples1">
        /// The maximum number of samples per class for the first image
        /// list.
        /// </param>
        /// <param name="maxSamples2">
        /// The maximum number of samples per class for the second image
        /// list.
        /// </param>
        /// <param name="SIL1">
        /// The first image list of the split. NULL if maxSamples1 is 0.
        /// </param>
        /// <param name="SIL2">
        /// The second image list of the split. NULL if maxSamples2 is 0.
        /// </param>
        /// <returns>
        /// The number of elements that go to the first image list.
        /// </returns>
        [DllImport(MANTOLIB)]
        public static extern int ImageListSplit(IntPtr sil, int maxSamples1, int maxSamples2, out IntPtr sil1, out IntPtr sil2);
        
        /// <summary>
        /// Sets a mask image for a given image list.
        /// </summary>
        /// <param name="sil">
        /// The image list to set the mask image for.
        /// </param>
        /// <param name="img">
        /// The mask image.
        /// </param>
        /// <returns>
        /// Success flag
        /// </returns>
        [DllImport(MANTOLIB)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool SetImageListMask(IntPtr sil, IntPtr maskImage);
        
        /// <summary>
        /// Retrieves a mask image of a given image list.
        /// </summary>
        /// <param name="SIL">
        /// The image list to retrieve the mask image from.
        /// </param>
        /// <returns>
        /// The mask image. If NULL, there is no mask image for this
        /// image list.
        /// </returns>
        [DllImport(MANTOLIB)]
        public static extern IntPtr GetImageListMask(IntPtr sil);
        
        /// <summary>
        /// Not supported at the moment. During this transformation the image
        /// format is converted from an 8 or 32 bit color image to a 16 bit gray
        /// value image. Please keep in mind: each time Manto converts an color
        /// image to a 16bit image, it has to use an algorithm to do that. This
        /// algorithm is computing a value for every red (r), green (g) and blue
        /// (b) value of a pixel according its current light intensity to make it
        /// work like the human eye. (Example: If Manto is processing a color
        /// image, Manto uses the values of all three variables (r g b) to get the
        /// correct shape detection. But if it is processing a gray image, it uses
        /// only the intensity of the gray value (0..255).)
        /// </summary>
        /// <param name="input">
        /// The image to convert
        /// </param>
        /// <param name="output">
        /// The converted image
        /// </param>
        /// <returns>
        /// Success flag
        /// </returns>
        [DllImport(MANTOLIB)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool MantoColourTransform(IntPtr inImg, out IntPtr outImg);
        
        /// <summary>
        /// Retrieves the excluded class ID of a given image list.
        /// </summary>
        /// <param name="SIL">
        /// The image list to generate the image from.
        /// </param>
        /// <returns>
        /// Pointer at excluded ClassID (may be "*")
        /// </returns>
        [DllImport(MANTOLIB)]
        public static extern IntPtr GetImageListExcludedClass(IntPtr sil);
        
        /// <summary>
        /// Sets the excluded class ID of a given image list.
        /// </summary>
        /// <param name="SIL">
        /// The image list to generate the image from.
        /// </param>
        /// <param name="ClassID">
        /// The excluded Class ID (may be "*")
        /// </param>
        [DllImport(MANTOLIB)]
        public static extern void SetImageListExcludedClass(IntPtr sil, string classID);
        
        /// <summary>
        /// Sets the search parameters for Manto's full search method (MCSearchAll).
        /// </summary>
        /// <param name="sil">
        /// The image list.
        /// </param>
        /// <param name="shiftX">
        /// The number of steps of scan per sample in x-direction.
        /// </param>
        /// <param name="shiftY">
        /// The number of steps of scan per sample in y-direction.
        /// </param>
        /// <param name="rotation">
        /// The number of rotated samples from 0 to the global rotation
        /// setting.
        /// </param>
        [DllImport(MANTOLIB)]
        public static extern void SetImageListEnumeration(IntPtr sil, int shiftX, int shiftY, int rotation);
        
        /// <summary>
        /// Retrieves the enumeration parameters.
        /// </summary>
        /// <param name="SIL">
        /// The image list.
        /// </param>
        /// <param name="nShiftX">
        /// The number of steps of scan per sample in x-direction.
        /// </param>
        /// <param name="nShiftY">
        /// The number of steps of scan per sample in y-direction.
        /// </param>
        /// <param name="nRotation">
        /// The number of rotated samples from 0 to the global rotation
        /// setting.
        /// </param>
        [DllImport(MANTOLIB)]
        public static extern void GetImageListEnumeration(IntPtr sil, out int nShiftX, out int nShiftY, out int nRotation);
        
        /// <summary>
        /// Finds counter examples.
        /// </summary>
        /// <param name="localSamples">
        /// image list containing counter examples available in the scene (or NULL)
        /// </param>
        /// <param name="img">
        /// learning scene
        /// </param>
        /// <param name="left">
        /// coordinates of the rectangle to learn (e.g background)
        /// </param>
        /// <param name="top">
        /// coordinates of the rectangle to learn (e.g background)
        /// </param>
        /// <param name="right">
        /// coordinates of the rectangle to learn (e.g background)
        /// </param>
        /// <param name="bottom">
        /// coordinates of the rectangle to learn (e.g background)
        /// </param>
        /// <param name="nCEPT">
        /// maximum number of counter examples allowed
        /// if the search for counter examples results in more than nCEPT then
        /// handler learning is stopped
        /// </param>
        /// <param name="mantoControlWord">
        /// handler learning control word
        /// </param>
        /// <param name="boundary">
        /// handler learning boundary parameter
        /// </param>
        /// <param name="fNotifyLearn">
        /// notification function of the learning process (or NULL for no callback)
        /// </param>
        /// <param name="notifyDataLearn">
        /// client data of the learning process to be passed to the notification function the learning process
        /// </param>
        /// <param name="notifyTrial">
        /// notification function indicating a false positive (or NULL)
        /// </param>
        /// <param name="notifyDataTrial">
        /// client data to be passed to the learning process to be passed to the notification function of a false positive
        /// </param>
        /// <param name="fNotifySearch">
        /// notification function of the search process (or NULL for no callback)
        /// </param>
        /// <param name="notifySearchData">
        /// client data of the search process to be passed to the notification function of the search process
        /// </param>
        /// <param name="searchThreshold">
        /// threshold used in searching for counter examples
        /// </param>
        /// <param name="searchGranularity">
        /// granularity used in searching for counter examples
        /// </param>
        /// <param name="searchVote">
        /// vote parameter used in searching for counter examples (see MCSearchAllEx)
        /// </param>
        /// <param name="searchPointSense">
        /// point sensivity used in searching for counter examples (seen MCSearchAllEx)
        /// </param>
        /// <param name="searchSeparation">
        /// distance of search results at least needed to distinguish multiple core examples when sampling (if not 0,
        /// MCSeparateResults is used)
        /// </param>
        /// <param name="mcf">
        /// result handler computing system file (if return value is not NULL)
        /// </param>
        /// <returns>
        /// TRUE  if succesful, FALSE if otherwise
        /// </returns>
        [DllImport(MANTOLIB)]
        public static extern bool MCFindCounterExamples(IntPtr sil, IntPtr img, int left, int top, int right, int bottom, int nCEPT, string mantoControlWord, int boundary, global::Cvb.Manto.TMantoNotify fNotifyLearn, ref global::Cvb.Manto.TMantoNotifyRec notifyDataLearn, global::Cvb.Manto.TLrnFPNotify notifyTrial, ref global::Cvb.Manto.TLrnFPNotifyRec notifyDataTrial, global::Cvb.Manto.TMantoNotify fNotifySearch, ref global::Cvb.Manto.TMantoNotifyRec notifySearchData, double searchThreshold, int searchGranularity, [MarshalAs(UnmanagedType.U1)] bool searchVote, [MarshalAs(UnmanagedType.U1)] bool searchPointSense, int searchSeparation, out IntPtr mcf);
        
        /// <summary>
        /// Performs OCR using Manto's full search method, but with specialized parameters tunes for ocr.
        /// </summary>
        /// <param name="MCF">
        /// The handler computing subsystem (MC file).
        /// </param>
        /// <param name="img">
        /// The image.
        /// </param>
        /// <param name="left">
        /// Define the rectangle surrounding the search area.
        /// </param>
        /// <param name="top">
        /// Define the rectangle surrounding the search area.
        /// </param>
        /// <param name="right">
        /// Define the rectangle surrounding the search area.
        /// </param>
        /// <param name="bottom">
        /// Define the rectangle surrounding the search area.
        /// </param>
        /// <param name="maxCount">
        /// The maximum number of tokens to read
        /// </param>
        /// <param name="threshold">
        /// For tuning of speed and quality
        /// </param>
        /// <param name="results">
        /// The resulting results or NULL if no results
        /// </param>
        /// <returns>
        /// TRUE if there are results, FALSE if not
        /// </returns>
        [DllImport(MANTOLIB)]
        public static extern bool MCReadToken(IntPtr mcf, IntPtr img, int left, int top, int right, int bottom, [MarshalAs(UnmanagedType.U1)] bool vote, [MarshalAs(UnmanagedType.U1)] bool pointSensity, int maxCount, double threshold, int searchID, int xAdvance, int yAdvance, int radius, out IntPtr results);
        
        [DllImport(MANTOMNISTLIB)]
        public static extern bool CenterOfWeight(IntPtr img, bool black, int index, int left, int top, int right, int bottom, out int xCenter, out int yCenter);
        
        [DllImport(MANTOMNISTLIB)]
        public static extern bool BlackBox(IntPtr img, int index, int left, int top, int right, int bottom, int threshold, out int boxL, out int boxT, out int boxR, out int boxB);
        
        /// <summary>
        /// Retrieves the version of the image list file and the current file
        /// format version. Old versions can be up- or downgraded using
        /// </summary>
        /// <param name="sil">
        /// The image list.
        /// </param>
        /// <param name="silVersion">
        /// The version of the image list file.
        /// </param>
        /// <param name="currentVersion">
        /// The current image list format version.
        /// </param>
        [DllImport(MANTOLIB)]
        public static extern void GetSILVersion(IntPtr sil, out int silVersion, out int currentVersion);
    }
}
