/*
 * Defines plain data classes made mostly of string properties for credentials, password changes,
 * result checks and result replies. A few computed properties cut fixed-length wrappers off server
 * strings or split candidate text on dots. They throw on null or too-short input.
 */
using System;
using System.Collections.Generic;

namespace BelbeVo.Models
{
    public class CheckResult
    {
        public string item { get; set; }
        public string value { get; set; }
    }

    public class UserQuestions
    {
        public string output { get; set; }
        public string valid { get; set; }
        public string ErrorMsg { get; set; }
    }

    public class SecretAnswer
    {
        public string UsernameEmail { get; set; }
        public string Question { get; set; }
        public string Answer { get; set; }
    }

    public class changePassword
    {
        public string ClientSessionID { get; set; }
        public string CurrentPassword { get; set; }
        public string NewPassword { get; set; }
    }

    public class ForgetPassword
    {
        public string ClientSessionID { get; set; }
        public string UsernameEmail { get; set; }
        public string NewPassword { get; set; }
        public string Mode { get; set; }
    }

    public class SubjectGrade
    {
        public string Subject { get; set; }
        public string Grade { get; set; }
        public string GradePass
        {
            get
            {
                // Drops the first 3 and last 4 characters. For example, "<b>A1</b>" (length 9)
                // gives Substring(3, 2) = "A1". Strings shorter than 7 characters throw.
                return Grade.Substring(3, Grade.Length - 7);
            }
        }
    }

    public class PersonalInfo
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    public class ResultInfo
    {
        public List<SubjectGrade> SubjGrade { get; set; }
        public List<PersonalInfo> PersonalInfos { get; set; }
        /// <summary>
        /// Defaults to empty, so the split properties work before anything is assigned.
        /// </summary>
        public string CandidateInfo { get; set; } = string.Empty;
        public string[] CandidateInformation
        {
            get
            {
                // "Name.School.Town" gives three parts, and text with no '.' gives one element.
                return CandidateInfo.Split('.');
            }
        }

        public string[] FullCandidateInformation
        {
            get
            {
                if (CandidateInfo == "")
                {
                    // Empty text yields a single empty entry.
                    return new string[] { "" };
                }
                else if(CandidateInformation.Length < 3)
                {
                    // With one or two parts, the result is always padded to exactly two. For
                    // example, "Jane" gives ["Jane", ""].
                    return new string[] { CandidateInformation[0], CandidateInformation.Length > 1 ? CandidateInformation[1] : "" };
                }
                else
                {
                    // Three or more parts are returned exactly as split.
                    return CandidateInformation;
                }
            }
        }
        
        public string ErrorMsg { get; set; }
        public string Passport { get; set; }
        public string fullImageUrl
        {
            get
            {
                // Keeps the characters from index 9 up to the last 56. A 100-character Passport
                // gives Substring(9, 35). Anything shorter than 65 characters throws.
                return Passport.Substring(9, Passport.Length - 65);
            }
        }
    }

    public class ScanResultInfo
    {
        public List<SubjectGrade> SubjGrade { get; set; }
        public List<PersonalInfo> PersonalInfos { get; set; }
        public string CandidateInfo { get; set; }
        public string candidateNumber { get; set; }
        public string ErrorMsg { get; set; }
        public string Passport { get; set; }
        public string fullImageUrl
        {
            get
            {
                // Same slicing as ResultInfo.fullImageUrl, so it has the same 65-character
                // minimum.
                return Passport.Substring(9, Passport.Length - 65);
            }
        }
    }

    public class checkSub
    {
        public string Sno { get; set; }
        public string Details { get; set; }
        public string subscription { get; set; }
    }

    public class CheckResultInstitution
    {
        public string CandidateNo { get; set; }
        public int ExamYear { get; set; }
        public int ExamType { get; set; }
        public string ExamName { get; set; }
        public string PIN { get; set; }
        public Guid ClientSessionID { get; set; }
        public string ErrorMsg { get; set; }
    }

    public class GetBasicDetails
    {
        public string val { get; set; }
        public string txt { get; set; }
    }

    public class loginData
    {
        public Guid ClientSessionId { get; set; }
        public string UsernameEmail { get; set; }
        public string Password { get; set; }
    }

    public class phoneinfo
    {
        public string Qdata { get; set; }
        /// <summary>
        /// A field, not a property. It takes the device identifier when the object is created.
        /// </summary>
        public string id = Plugin.DeviceInfo.CrossDeviceInfo.Current.Id;
        public string pin { get; set; }
        public string ClientSessionId { get; set; }
        public bool GoOnline { get; set; }
    }

    public class ResultChecker
    {
        public string imageUrl { get; set; }
        public string Name { get; set; }
    }
}
