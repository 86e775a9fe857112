-- 線上測驗網站的資料表與基本資料 (由 scripts/setup.sh 在新資料庫建立時載入)
CREATE TABLE account (
    id INT AUTO_INCREMENT PRIMARY KEY,
    Acct VARCHAR(50) NOT NULL,
    Pwd VARCHAR(100) NOT NULL,
    UserType INT NOT NULL
);

CREATE TABLE department (
    id INT AUTO_INCREMENT PRIMARY KEY,
    DepartmentName VARCHAR(50) NOT NULL
);

CREATE TABLE student_info (
    id INT AUTO_INCREMENT PRIMARY KEY,
    Acct VARCHAR(50) NOT NULL,
    Name VARCHAR(50) NOT NULL,
    DepartmentId INT
);

CREATE TABLE subject (
    id INT AUTO_INCREMENT PRIMARY KEY,
    SubjectName VARCHAR(50) NOT NULL
);

CREATE TABLE question_level_id_map (
    id INT PRIMARY KEY,
    Descript VARCHAR(20) NOT NULL
);

CREATE TABLE questions (
    id INT AUTO_INCREMENT PRIMARY KEY,
    Question VARCHAR(100) NOT NULL,
    Ans VARCHAR(255),
    Level INT,
    SubjectId INT
);

CREATE TABLE question_banks (
    id INT AUTO_INCREMENT PRIMARY KEY,
    QuestionBankName VARCHAR(50) NOT NULL,
    SubjectId INT,
    Level INT,
    QuestionIds TEXT,
    TestTime INT,
    QuestionCount INT,
    CreateTime DATETIME,
    UpdateTime DATETIME NULL
);

CREATE TABLE examtype_id_map (
    id INT PRIMARY KEY,
    Descript VARCHAR(20) NOT NULL
);

CREATE TABLE exams (
    id INT AUTO_INCREMENT PRIMARY KEY,
    QuestionBankId INT,
    StuIds TEXT,
    ExamTypeId INT,
    CreateTime DATETIME
);

CREATE TABLE exam_record (
    id INT AUTO_INCREMENT PRIMARY KEY,
    StuId INT,
    ExamId INT,
    ExamResult TEXT,
    totalScore INT,
    ExamTypeId INT,
    CreateTime DATETIME
);

INSERT INTO question_level_id_map (id, Descript) VALUES (1, '簡單'), (2, '普通'), (3, '困難');
INSERT INTO examtype_id_map (id, Descript) VALUES (1, '練習測驗'), (2, '一次性測驗');
INSERT INTO department (id, DepartmentName) VALUES (1, '資訊工程系'), (2, '電機工程系'), (3, '企業管理系');
-- 預設的老師帳號 teacher，密碼 teacher (Pwd 存的是密碼雜湊 salt:雜湊，由 Valid_Tool.HashPwd 產生)
INSERT INTO account (Acct, Pwd, UserType) VALUES ('teacher', '/yatIr46bPenPTrnfjptDw==:b21qcUo0dPm8Oy3YKRTm+GdDWnV/e+MwYvSkOhykLOU=', 1);
