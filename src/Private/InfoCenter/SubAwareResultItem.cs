/*
 * A result item that carries course and module identifiers, a request id and a progress value
 * alongside the base ResultItem data. Its properties only store and return their fields and do not
 * check the values set.
 */
namespace Autodesk.Private.InfoCenter
{
    using System;
    using System.Runtime.CompilerServices;
    using Autodesk.Internal.InfoCenter;

    internal class SubAwareResultItem : ResultItem
    {
        private string mCourseId;
        private string mModuleId;
        private short mResReqId;
        private double mProgress;

        public SubAwareResultItem()
        {
            // A new item starts with request id -1, empty identifiers, an Unknown type and no Uri.
            // Progress keeps its default of 0.
            this.mResReqId = -1;
            this.mCourseId = "";
            this.mModuleId = "";
            base.Type = ResultType.Unknown;
            base.Uri = null;
        }

        public string CourseId
        {
            get
            {
                return this.mCourseId;
            }
            set
            {
                this.mCourseId = value;
            }
        }

        public string ModuleId
        {
            get
            {
                return this.mModuleId;
            }
            set
            {
                this.mModuleId = value;
            }
        }

        public short ResReqId
        {
            get
            {
                return this.mResReqId;
            }
            set
            {
                this.mResReqId = value;
            }
        }

        public double Progress
        {
            get
            {
                return this.mProgress;
            }
            set
            {
                this.mProgress = value;
            }
        }
    }
}
