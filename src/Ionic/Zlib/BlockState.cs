namespace Ionic.Zlib
{
   /// <summary>
   /// Internal, so only code in this assembly can see it.
   /// </summary>
   internal enum BlockState
   {
      NeedMore,    // block not completed, need more input or more output
      BlockDone,   // block flush performed
      FinishStarted, // finish started, need only more output at next deflate
      FinishDone,   // finish done, accept no more input or output
   }
}
