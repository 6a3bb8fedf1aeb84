DROP TABLE IF EXISTS Teams;
CREATE TABLE Teams (
    TeamName varchar(50) PRIMARY KEY,
    Password varchar(12) NOT NULL,
    EmailId text NOT NULL,
    City varchar(60) NOT NULL,
    SecretQuestion varchar(90) NOT NULL,
    SecretAnswer varchar(90) NOT NULL,
    MatchesPlayed int,
    MatchesWon int,
    MatchesLost int,
    MatchesDrawn int,
    TotalGoalsScored int,
    TotalGoalsConceded int,
    TeamPicture text NOT NULL,
    AccountType varchar(10)
);
INSERT INTO Teams (TeamName, Password, EmailId, City, SecretQuestion, SecretAnswer, TeamPicture, AccountType)
VALUES ('admin', 'admin', 'admin@matchdaylive.local', 'London', 'First club?', 'MatchDayLive', 'blank.png', 'admin');
